/*
 * Checks that a SQL script written to a temporary file and loaded through MetadataSource and
 * Scripting yields the tables, columns, keys, checks, views, triggers and foreign keys it
 * declares, and that the model can script DDL back out. Every loading test goes through Load,
 * which sets the load options before Reload and collects parse errors through the source's
 * OnParseError event. One test passes the loaded Scripting to ServerParser to work out a table
 * creation order. Others parse check bodies into expression trees directly and round-trip a
 * CurrentSession through its XML form.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SelsaRen.Common.Db;
using SelsaRen.Common.Dependency;
using SelsaRen.Common.Scripting;
using Xunit;

namespace SelsaRen.Tests.Common
{
    public class SchemaScriptTests
    {
        /// <summary>
        /// The Shop script has one statement per GO batch. It covers a user type, an identity with
        /// seed 100 and increment 5, inline and table-level constraints, a default and a check
        /// added by ALTER TABLE after the table, an index, an extended property, a view, a trigger
        /// and an edge table. The tests below index Customer's columns by their position in this
        /// script, so reordering columns here breaks them.
        /// </summary>
        private const string Shop = @"
USE [master]
GO
CREATE DATABASE [Shop]
GO
USE [Shop]
GO
/* types */
CREATE TYPE [dbo].[Phone] FROM [varchar](20) NOT NULL
GO
CREATE TABLE [dbo].[Customer] (
    [Id] [int] IDENTITY(100, 5) NOT NULL PRIMARY KEY,
    [Name] [nvarchar](50) NOT NULL,
    [Email] varchar(max) NULL UNIQUE,
    [Phone] [dbo].[Phone],
    Age int CONSTRAINT CK_Age CHECK (Age BETWEEN 18 AND 65),
    [Created] datetime2(3) DEFAULT (getdate()),
    [Balance] decimal(10, 2) NULL,
    [Total] AS ([Balance] * 2) PERSISTED,
    [Version] rowversion,
    [ManagerId] int NULL REFERENCES [dbo].[Customer]([Id]) -- self-reference
)
GO
CREATE TABLE [sales].[Order] (
    [OrderId] uniqueidentifier NOT NULL,
    [CustomerId] int NOT NULL,
    [Placed] date NOT NULL,
    [Code] char(4) NOT NULL,
    CONSTRAINT [PK_Order] PRIMARY KEY CLUSTERED ([OrderId] ASC) WITH (PAD_INDEX = OFF) ON [PRIMARY],
    CONSTRAINT [FK_Order_Customer] FOREIGN KEY ([CustomerId]) REFERENCES [dbo].[Customer] ([Id]) ON DELETE CASCADE
) ON [PRIMARY]
GO
ALTER TABLE [sales].[Order] WITH CHECK ADD CONSTRAINT [CK_Order_Placed] CHECK (([Placed]>dateadd(year,(-1),getdate())))
GO
ALTER TABLE [sales].[Order] ADD CONSTRAINT [DF_Code] DEFAULT ('A000') FOR [Code]
GO
ALTER TABLE [sales].[Order] CHECK CONSTRAINT [CK_Order_Placed]
GO
CREATE NONCLUSTERED INDEX [IX_Order_Placed] ON [sales].[Order] ([Placed] ASC) INCLUDE ([Code]) WITH (PAD_INDEX = OFF) ON [PRIMARY]
GO
EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Orders' , @level0type=N'SCHEMA',@level0name=N'sales'
GO
CREATE VIEW [dbo].[BigCustomers] AS SELECT [Id] FROM [dbo].[Customer] WHERE [Balance] > 1000
GO
CREATE TRIGGER [dbo].[trCustomerDelete] ON [dbo].[Customer] AFTER DELETE, INSERT AS
BEGIN
    SET NOCOUNT ON;
END
GO
CREATE TABLE [dbo].[Knows] AS EDGE
GO
";

        /// <summary>
        /// Each call writes the script into a new folder named by a GUID, so calls never share a
        /// file. When a script has no CREATE DATABASE, the file name without its extension becomes
        /// the database name, as the fallback test shows.
        /// </summary>
        private static Scripting Load(string script, List<string> errors = null, string fileName = "shop.sql")
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, fileName);
            File.WriteAllText(file, script);
            var source = new MetadataSource(new[] { file });
            var scripting = new Scripting();
            scripting.Init(source);
            // The handler is attached before Reload, so the errors that Reload raises reach the
            // list. When errors is null, the null-conditional call drops them.
            source.OnParseError += e => errors?.Add(e);
            // UncheckAll runs first, so only the four classes switched on below are set when
            // Reload reads the file.
            scripting.FormatProvider.Options.Load.UncheckAll();
            scripting.FormatProvider.Options.Load[SqlObjClass.Table] = true;
            scripting.FormatProvider.Options.Load[SqlObjClass.Type] = true;
            scripting.FormatProvider.Options.Load[SqlObjClass.Column] = true;
            scripting.FormatProvider.Options.Load[SqlObjClass.View] = true;
            scripting.Reload();
            // The folder is deleted right after Reload, and the tests go on using the returned
            // Scripting. They therefore depend on the whole script being read during Reload.
            Directory.Delete(dir, true);
            return scripting;
        }

        [Fact]
        public void ScriptLoadsTablesColumnsKeysChecksViewsAndTriggers()
        {
            var errors = new List<string>();
            Scripting scripting = Load(Shop, errors);

            Assert.Empty(errors);
            Assert.Equal("Shop", scripting.Databases[0].Name);
            Assert.Equal("Shop", scripting.Description.Name);
            // Tables come back in script order with bracketed, schema-qualified names. The edge
            // table is the third one, so the cast on the next line picks it.
            Assert.Equal(new[] { "[dbo].[Customer]", "[sales].[Order]", "[dbo].[Knows]" }, scripting.Tables.Select(t => t.QualifiedName));
            Assert.True(((Sql2017Table)scripting.Tables[2]).IsEdge);
            Assert.Equal("[dbo].[BigCustomers]", Assert.Single(scripting.Views).QualifiedName);

            SqlTable customer = scripting.Tables[0];
            SqlColumn id = customer.Columns[0];
            // An inline PRIMARY KEY marks the column as part of the key and as not nullable.
            // IDENTITY(100, 5) is read below as a decimal seed of 100 and an increment of 5.
            Assert.True(id.IsIdentity && id.InPrimaryKey && !id.IsNullable && customer.HasIdentity);
            Assert.Equal(100m, id.IdentSeed);
            Assert.Equal(5m, id.IdentIncr);
            Assert.Equal("[int]", id.TypeStatement);

            SqlColumn name = customer.Columns[1];
            Assert.Equal(("nvarchar", "[nvarchar](50)", 50, ClassOfNativeType.StringUnicode), (name.NativeTypeName, name.TypeStatement, name.Length, name.ClassOfThisNativeType));
            SqlColumn email = customer.Columns[2];
            Assert.True(email.IsNullable && email.InUniqueKey);
            // varchar(max) reports a length of -1.
            Assert.Equal(-1, email.Length);
            SqlColumn phone = customer.Columns[3];
            // The column states no nullability of its own, so it takes NOT NULL from the user type
            // Phone. Its native type and TypeStatement come from the type's base, varchar(20).
            Assert.Equal(("varchar", "[varchar](20)", "Phone", false), (phone.NativeTypeName, phone.TypeStatement, phone.UnqualifiedUserTypeName, phone.IsNullable));
            Assert.Equal("(getdate())", customer.Columns[5].DefaultValue);
            Assert.Equal(("[decimal](10, 2)", 10, 2), (customer.Columns[6].TypeStatement, customer.Columns[6].Precision, customer.Columns[6].Scale));
            Assert.True(customer.Columns[7].IsComputed);
            Assert.True(customer.Columns[8].IsTimestamp);
            // rowversion is stored under the native name timestamp, with IsTimestamp set.
            Assert.Equal("timestamp", customer.Columns[8].NativeTypeName);

            SqlCheckConstraint age = Assert.Single(customer.Checks);
            // The body is kept in normalized form. BETWEEN 18 AND 65 becomes >= and <= joined by
            // AND, names are bracketed and constants are put in parentheses. ColumnName is Age
            // because the body names only that column.
            Assert.Equal(("CK_Age", "Age", "([Age]>=(18) AND [Age]<=(65))"), (age.Name, age.ColumnName, age.Body));

            SqlTable order = scripting.Tables[1];
            Assert.Equal("sales", order.Owner);
            // The default comes from the later ALTER TABLE ... FOR [Code] and lands on column 3.
            // Trim removes the parentheses, so the assertion holds whether the value has one pair
            // or two.
            Assert.Equal("'A000'", order.Columns[3].DefaultValue.Trim('(', ')'));
            SqlCheckConstraint placed = Assert.Single(order.Checks);
            // The later ALTER TABLE ... CHECK CONSTRAINT statement adds no second entry, which
            // Assert.Single proves.
            Assert.Equal(("Placed", "([Placed]>dateadd(year,(-1),getdate()))"), (placed.ColumnName, placed.Body));

            SqlForeignKey fk = Assert.Single(order.ForeignKeys);
            // Assert.Same requires the key to point at the very SqlTable instance loaded for
            // Customer.
            Assert.Same(customer, fk.RefTable);
            Assert.Equal("CustomerId", fk.FKColumns.Single().Name);
            Assert.Equal("Id", fk.RefColumns.Single().Name);
            // The inline REFERENCES on ManagerId gives Customer one foreign key that points back
            // at Customer itself.
            SqlForeignKey self = Assert.Single(customer.ForeignKeys);
            Assert.Same(customer, self.RefTable);
            Assert.True(customer.HasReferences);
            // References holds every key that points at Customer, from Order and from Customer
            // itself. The names are sorted before comparing, so their order in the list does not
            // matter.
            Assert.Equal(new[] { "[dbo].[Customer]", "[sales].[Order]" }, customer.References.Select(r => r.FKTable.QualifiedName).OrderBy(n => n));

            SqlTrigger trigger = Assert.Single(customer.Triggers);
            // AFTER DELETE, INSERT sets both flags. ParentName holds the table name without its
            // schema.
            Assert.Equal(("[dbo].[trCustomerDelete]", "Customer", true, true), (trigger.QualifiedName, trigger.ParentName, trigger.IsDelete, trigger.IsInsert));
            Assert.Equal(0, customer.RowCount);

            string ddl;
            // The DDL is rebuilt from the model, so the identity and the check appear in their
            // normalized forms and not as the script wrote them.
            customer.ScriptCreate(out ddl);
            Assert.Contains("CREATE TABLE [dbo].[Customer]", ddl);
            Assert.Contains("[Id] [int] IDENTITY(100, 5) NOT NULL", ddl);
            Assert.Contains("CHECK ([Age]>=(18) AND [Age]<=(65))", ddl);
        }

        [Fact]
        public void BrokenStatementIsReportedAndTheRestLoads()
        {
            var errors = new List<string>();
            // This script has no GO and no CREATE DATABASE. Broken uses an unknown type, and B
            // references a table that does not exist.
            Scripting scripting = Load(@"
CREATE TABLE A (Id int PRIMARY KEY, Name nvarchar(10))
CREATE TABLE Broken (Id int, Bad unknowntype)
CREATE TABLE B (Id int, AId int FOREIGN KEY REFERENCES Missing(Id), X int)
CREATE TABLE C (Id int NOT NULL)
", errors, "fallback.sql");

            // The statement that fails to parse is left out, while B is kept even though its
            // foreign key cannot be resolved.
            Assert.Equal(new[] { "A", "B", "C" }, scripting.Tables.Select(t => t.Name));
            // The errors arrive in statement order: the unknown type first, then the missing
            // table.
            Assert.Equal(2, errors.Count);
            Assert.Contains("unknowntype", errors[0]);
            Assert.Contains("Missing", errors[1]);
            // Only the unresolved key is dropped. AId stays, so B still has 3 columns.
            Assert.Empty(scripting.Tables[1].ForeignKeys);
            Assert.Equal(3, scripting.Tables[1].Columns.Count);
            Assert.Equal("fallback", scripting.Databases[0].Name);
        }

        [Fact]
        public void CreationOrderPutsParentsFirstAndSurvivesCycles()
        {
            // Child comes before Parent and Grand in the script, so script order alone would not
            // be a valid creation order. Child also references itself, and CycleA and CycleB
            // reference each other, with the second link added by ALTER TABLE.
            Scripting scripting = Load(@"
CREATE TABLE Child (Id int, ParentId int REFERENCES Parent(Id), Self int REFERENCES Child(Id))
CREATE TABLE Parent (Id int PRIMARY KEY, GrandId int REFERENCES Grand(Id))
CREATE TABLE Grand (Id int PRIMARY KEY)
CREATE TABLE CycleA (Id int PRIMARY KEY, B int)
CREATE TABLE CycleB (Id int PRIMARY KEY, A int REFERENCES CycleA(Id))
ALTER TABLE CycleA ADD CONSTRAINT FK_AB FOREIGN KEY (B) REFERENCES CycleB(Id)
");
            // The parser treats the Scripting as a connected database. It parses it, and then
            // orders the parsed tables of the database named by Description.Name.
            var parser = new ServerParser();
            parser.ConnectToDatabases(new IScripting[] { scripting });
            parser.ParseServer(true);
            var tables = parser.GetAllParsedObjects().Where(o => o.ObjectType == ItemClass.Table).ToArray();
            var order = parser.EstablishCreationOrder(new CreationOrderOptions { ForObjects = tables }, scripting.Description.Name)
                .Select(o => o.ObjectName).ToList();
            parser.DisconnectFromDatabases();

            // Five entries show that the cycle neither drops a table nor stops the ordering. Only
            // the acyclic chain from Grand to Parent to Child has a fixed order.
            Assert.Equal(5, order.Count);
            Assert.True(order.IndexOf("Grand") < order.IndexOf("Parent"));
            Assert.True(order.IndexOf("Parent") < order.IndexOf("Child"));
            Assert.Contains("CycleA", order);
            Assert.Contains("CycleB", order);
        }

        [Fact]
        public void CheckBodiesAndFormulasParseToExpressionTrees()
        {
            // GetExpressionTree is static and needs no loaded script. In the normalized body, AND
            // is the root with >= and <= as its children. Names become IdentifierNode and numbers
            // become ConstantNode without their parentheses, so (65) is read as 65.
            ExpressionNode and = ServerParser.ScriptTools.GetExpressionTree("([Age]>=(18) AND [Age]<=(65))");
            Assert.IsType<OperatorNode>(and);
            Assert.Equal("AND", and.Value);
            Assert.Equal(">=", and.Childs[0].Value);
            Assert.IsType<IdentifierNode>(and.Childs[0].Childs[0]);
            Assert.Equal("[Age]", and.Childs[0].Childs[0].Value);
            Assert.IsType<ConstantNode>(and.Childs[1].Childs[1]);
            Assert.Equal("65", and.Childs[1].Childs[1].Value);

            // Childs[1] of the > node is the call. Function names are upper-cased and bracketed,
            // the date part stays as written (year), (-18) becomes -18, and the nested call
            // becomes a child node.
            ExpressionNode date = ServerParser.ScriptTools.GetExpressionTree("([D]>dateadd(year,(-18),getdate()))").Childs[1];
            Assert.IsType<FunctionNode>(date);
            Assert.Equal("[DATEADD]", date.Value);
            Assert.Equal(new[] { "year", "-18", "[GETDATE]" }, date.Childs.Select(c => c.Value));

            // Chained ORs nest to the left: the root OR holds an OR of the first two terms and the
            // LIKE term. IS NULL is one operator node.
            ExpressionNode or = ServerParser.ScriptTools.GetExpressionTree("[G]='M' OR [G] IS NULL OR [C] LIKE '[A-Z]%'");
            Assert.Equal(("OR", "OR", "=", "'M'", "IS NULL", "LIKE"),
                (or.Value, or.Childs[0].Value, or.Childs[0].Childs[0].Value, or.Childs[0].Childs[0].Childs[1].Value, or.Childs[0].Childs[1].Value, or.Childs[1].Value));

            // BETWEEN stays as its own node, with a >= child and a <= child.
            ExpressionNode between = ServerParser.ScriptTools.GetExpressionTree("[X] BETWEEN 'a' AND 'f'");
            Assert.Equal(("BETWEEN", ">=", "<="), (between.Value, between.Childs[0].Value, between.Childs[1].Value));

            // A dotted member such as DateTime.Now becomes one IdentifierNode, with the part
            // before the dot in ObjectName and the member in Value. Expression holds the source
            // text of the parenthesized part without the parentheses.
            ExpressionNode age = ServerParser.ScriptTools.GetExpressionTree("(DateTime.Now - [Column0])/365.25");
            Assert.Equal("/", age.Value);
            var now = Assert.IsType<IdentifierNode>(age.Childs[0].Childs[0]);
            Assert.Equal(("DateTime", "Now"), (now.ObjectName, now.Value));
            Assert.Equal("DateTime.Now - [Column0]", age.Childs[0].Expression);

            // In a method call on a column, the receiver goes to SchemaName, the method name to
            // ObjectName and the arguments to Childs.
            var call = Assert.IsType<FunctionNode>(ServerParser.ScriptTools.GetExpressionTree("[Column0].AddHours(-5)"));
            Assert.Equal(("[Column0]", "AddHours", "-5"), (call.SchemaName, call.ObjectName, call.Childs[0].Value));

            // An unbalanced parenthesis on either side throws ParsingException.
            Assert.Throws<ParsingException>(() => ServerParser.ScriptTools.GetExpressionTree("([A] >= "));
            Assert.Throws<ParsingException>(() => ServerParser.ScriptTools.GetExpressionTree("[A] > 1)"));
        }

        [Fact]
        public void CheckBodiesAreWrittenAsSqlServerKeepsThem()
        {
            Scripting scripting = Load(@"
CREATE TABLE T (
  Gender char(1) CHECK (Gender IN ('M', 'F')),
  Born date,
  Score int,
  CHECK (DATEADD(yy, -18, GETDATE()) > Born),
  CONSTRAINT CK_Two CHECK (Score > 0 AND (Score < 10 OR Born IS NULL))
)");
            List<SqlCheckConstraint> checks = scripting.Tables[0].Checks;
            // IN becomes equalities joined by OR. A table-level check that names one column gets
            // that column's name: here DATEADD(yy, ...) is rewritten to dateadd(year,(-18),...)
            // and tied to Born.
            Assert.Equal(("Gender", "([Gender]='M' OR [Gender]='F')"), (checks[0].ColumnName, checks[0].Body));
            Assert.Equal(("Born", "(dateadd(year,(-18),getdate())>[Born])"), (checks[1].ColumnName, checks[1].Body));
            // This check names both Score and Born, so it has no ColumnName.
            Assert.Equal((null, "([Score]>(0) AND ([Score]<(10) OR [Born] IS NULL))"), (checks[2].ColumnName, checks[2].Body));
        }

        [Fact]
        public void SessionRoundTripsThroughXml()
        {
            var session = new CurrentSession("srv", "Shop", false, "sa", "secret");
            var copy = new CurrentSession { AsXml = session.AsXml };

            // The password never appears in AsXml as plain text. Even so, the copy recovers it and
            // has StoreEncryptedPassword set, so the XML carries it in another form.
            Assert.DoesNotContain("secret", session.AsXml);
            Assert.Equal(("srv", "Shop", false, "sa", "secret", true),
                (copy.ServerName, copy.DatabaseName, copy.TrustedConnection, copy.Login, copy.Password, copy.StoreEncryptedPassword));
            // A SQL login puts the password into the connection string. A trusted connection uses
            // Integrated Security instead.
            Assert.Contains("Password=secret", copy.ConnectionString);
            Assert.Contains("Integrated Security=True", new CurrentSession("srv", "Shop", true, "", "").ConnectionString);
        }
    }
}
