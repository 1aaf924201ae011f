using System;
using System.IO;
using System.Linq;
using SelsaRen.DataGenerator;
using SelsaRen.DataGenerator.Objects;
using SelsaRen.DataGenerator.OutputGenerators;
using Xunit;

namespace SelsaRen.Tests.DataGenerator
{
    public class SqlScriptJobTests
    {
        internal const string Schema = @"
CREATE TABLE [dbo].[Customer] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Code] char(6) NOT NULL UNIQUE,
    [Name] nvarchar(40) NOT NULL,
    [Score] int NULL CHECK ([Score] >= 10 AND [Score] <= 20),
    [Joined] datetime2 NULL,
    [Photo] varbinary(16) NULL,
    [Token] uniqueidentifier NOT NULL
)
GO
CREATE TABLE [sales].[Order] (
    [OrderId] int NOT NULL PRIMARY KEY,
    [CustomerId] int NOT NULL REFERENCES [dbo].[Customer]([Id]),
    [Amount] decimal(8, 2) NOT NULL
)
";

        internal static DataGeneratorProject Load(string dir)
        {
            string file = Path.Combine(dir, "shop.sql");
            File.WriteAllText(file, Schema);
            DataGeneratorProject project = DataGeneratorProject.GetDataFromScript(file);
            project.SortedTables = project.getSortedList();
            return project;
        }

        [Fact]
        public void ScriptSchemaGivesInsertScriptPerTable()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            DataGeneratorProject project = Load(dir);
            project.Tables.ForEach(t => t.CountRows = 20);

            int rows = project.GenerateOutput(dir, BaseOutputGenerator.OutputGeneratorType.GT_OUTPUT_SQL);

            Assert.Equal(40, rows);
            Assert.Equal(new[] { "Customer", "Order" }, project.SortedTables.Select(t => t.BaseTable.Name));
            string customer = File.ReadAllText(Path.Combine(dir, "Customer.sql"));
            string order = File.ReadAllText(Path.Combine(dir, "Order.sql"));
            Assert.Equal(20, customer.Split('\n').Count(l => l.StartsWith("INSERT INTO [dbo].[Customer]([Code],[Name],[Score],[Joined],[Photo],[Token]) VALUES (")));
            Assert.Equal(20, order.Split('\n').Count(l => l.StartsWith("INSERT INTO [sales].[Order]([OrderId],[CustomerId],[Amount]) VALUES (")));
            Directory.Delete(dir, true);
        }
    }
}
