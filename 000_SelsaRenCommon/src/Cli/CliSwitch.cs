/*
 * Defines command-line switches that each parse their own value. CliSwitchCollection.Parse matches
 * an argument to a switch with HasNameAs, cuts off the text after the first colon and hands it to
 * Apply. Apply checks whether a value is expected, stores the result of the subclass's Parse in
 * Value and marks the switch applied. Until then Value holds the default set by each subclass
 * constructor. Errors are CliException objects carrying a return code from CliSwitchCollection,
 * and enum switches read their names, aliases and help text by reflection.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;

namespace SelsaRen.Common.Cli
{
    /// <summary>
    /// A command-line switch: /short:value or /full:value (a leading - works too)
    /// </summary>
    public abstract class CliSwitch
    {
        protected CliSwitch(string shortName, string fullName, string description)
        {
            ShortName = shortName;
            FullName = fullName;
            Description = description;
        }

        public string ShortName { get; private set; }

        public string FullName { get; private set; }

        public string Description { get; set; }

        /// <summary>
        /// Hidden switches work but are left out of the help
        /// </summary>
        public bool Hidden { get; set; }

        public bool IsApplied { get; internal set; }

        /// <summary>
        /// The value given, or the default when the switch is not applied
        /// </summary>
        public object Value { get; protected set; }

        /// <summary>
        /// Whether the switch takes a value after a colon
        /// </summary>
        public virtual bool TakesValue
        {
            get { return true; }
        }

        /// <summary>
        /// The form of the value in the help, e.g. "&lt;value&gt;"
        /// </summary>
        public virtual string ValueHint
        {
            get { return "<value>"; }
        }

        /// <summary>
        /// Whether the argument names this switch, whatever value follows it
        /// </summary>
        public bool HasNameAs(string arg)
        {
            string name = NameOf(arg);
            // Both names are compared case-insensitively, so "/OUT:x" and "-out_to:x" both name a
            // switch whose names are out and out_to.
            return name != null && (string.Equals(name, ShortName, StringComparison.OrdinalIgnoreCase) ||
                                    string.Equals(name, FullName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The switch name of an argument (without / or - and value), or null if it is no switch
        /// </summary>
        public static string NameOf(string arg)
        {
            // Null, empty, or no leading / or - gives null. Examples: "-help" gives "help",
            // "/inc:a:b" gives "inc" (the first colon ends the name), and "/:x" gives "".
            if (string.IsNullOrEmpty(arg) || (arg[0] != '/' && arg[0] != '-'))
                return null;
            // A colon at index c means the name is the c-1 characters after the prefix; with no
            // colon, everything after the prefix is the name.
            int colon = arg.IndexOf(':');
            return colon < 0 ? arg.Substring(1) : arg.Substring(1, colon - 1);
        }

        internal void Apply(string text)
        {
            // A null text means no colon was given, so "/out" alone ends with MissingArgumentCode
            // (3) and "/?:x" with InvalidValueCode (4). "/out:" passes here with "" and is left to
            // the subclass's Parse.
            if (TakesValue && text == null)
                throw new CliException(CliSwitchCollection.MissingArgumentCode, string.Format(CultureInfo.InvariantCulture, "Switch /{0} requires a value.", FullName));
            if (!TakesValue && text != null)
                throw new CliException(CliSwitchCollection.InvalidValueCode, string.Format(CultureInfo.InvariantCulture, "Switch /{0} takes no value.", FullName));
            // Parse runs before IsApplied is set, so a Parse that throws leaves IsApplied false
            // and Value unchanged.
            Value = Parse(text);
            IsApplied = true;
        }

        /// <summary>
        /// Reads the text after the colon (null when there is none)
        /// </summary>
        protected abstract object Parse(string text);

        protected CliException InvalidValue(string text)
        {
            return new CliException(CliSwitchCollection.InvalidValueCode, string.Format(CultureInfo.InvariantCulture, "Invalid value '{0}' for switch /{1}.", text, FullName));
        }
    }

    public class CliBooleanSwitch : CliSwitch
    {
        public CliBooleanSwitch(string shortName, string fullName, string description) : base(shortName, fullName, description)
        {
            // Value stays false until the switch appears. Parse then always returns true, so the
            // switch's presence alone sets it.
            Value = false;
        }

        public override bool TakesValue
        {
            get { return false; }
        }

        public override string ValueHint
        {
            get { return string.Empty; }
        }

        protected override object Parse(string text)
        {
            return true;
        }
    }

    public class CliStringSwitch : CliSwitch
    {
        private readonly bool m_allowEmptyValues;

        public CliStringSwitch(string shortName, string fullName, string description) : this(shortName, fullName, description, null)
        {
        }

        public CliStringSwitch(string shortName, string fullName, string description, string defaultValue) : this(shortName, fullName, description, defaultValue, false)
        {
        }

        public CliStringSwitch(string shortName, string fullName, string description, string defaultValue, bool allowEmptyValues) : base(shortName, fullName, description)
        {
            DefaultValue = defaultValue;
            // The value is set through base.Value because the new Value property hides it and has
            // no setter. DefaultValue is kept separately so the help can show it.
            base.Value = defaultValue;
            m_allowEmptyValues = allowEmptyValues;
        }

        public string DefaultValue { get; private set; }

        public new string Value
        {
            get { return (string)base.Value; }
        }

        protected override object Parse(string text)
        {
            // "/out:" gives an empty text and fails with MissingArgumentCode unless empty values
            // are allowed. The check comes before the quotes are trimmed, so a text of just two
            // quotes passes and becomes "".
            if (text.Length == 0 && !m_allowEmptyValues)
                throw new CliException(CliSwitchCollection.MissingArgumentCode, string.Format(CultureInfo.InvariantCulture, "Switch /{0} requires a value.", FullName));
            // Quotes are stripped at both ends, so a quoted path with spaces arrives without them.
            return text.Trim('"');
        }
    }

    public class CliIntegerSwitch : CliSwitch
    {
        public CliIntegerSwitch(string shortName, string fullName, string description) : base(shortName, fullName, description)
        {
            base.Value = 0;
        }

        public new int Value
        {
            get { return (int)base.Value; }
        }

        public override string ValueHint
        {
            get { return "<number>"; }
        }

        protected override object Parse(string text)
        {
            int value;
            // The parse uses the invariant culture with NumberStyles.Integer, which allows a sign
            // and surrounding spaces. "12" gives 12, while "1.5", "" or a number outside the int
            // range fail with InvalidValueCode.
            if (!int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
                throw InvalidValue(text);
            return value;
        }
    }

    /// <summary>
    /// A list of values separated by commas or semicolons: /inc:dbo.A,dbo.B
    /// </summary>
    public class CliMultiStringSwitch : CliSwitch
    {
        public CliMultiStringSwitch(string shortName, string fullName, string description) : base(shortName, fullName, description)
        {
            // The default is an empty array, not null, so callers can enumerate Value without a
            // check.
            base.Value = new string[0];
        }

        public new string[] Value
        {
            get { return (string[])base.Value; }
        }

        public override string ValueHint
        {
            get { return "<value1,value2...>"; }
        }

        protected override object Parse(string text)
        {
            // Example: "dbo.A; \"dbo.B\",," gives ["dbo.A", "dbo.B"]. Empty parts are dropped both
            // before and after trimming, so "/inc:" gives an empty array.
            return text.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim().Trim('"')).Where(s => s.Length > 0).ToArray();
        }
    }

    /// <summary>
    /// A flags enumeration given as names or CliAlias aliases separated by commas: /oe:a,dt
    /// </summary>
    public class CliEnumSwitch : CliSwitch
    {
        private readonly Type m_enumType;

        public CliEnumSwitch(string shortName, string fullName, string description, Type enumType, object defaultValue) : base(shortName, fullName, description)
        {
            m_enumType = enumType;
            base.Value = defaultValue;
        }

        public override string ValueHint
        {
            // Each member shows its alias when it has one, otherwise its field name, e.g. "<a,dt>"
            // for two aliased members.
            get { return "<" + string.Join(",", Members().Select(m => m.Alias ?? m.Field.Name)) + ">"; }
        }

        /// <summary>
        /// The values with their aliases and descriptions, for the help
        /// </summary>
        public IEnumerable<string> ValueHelp()
        {
            foreach (var member in Members())
            {
                // Each help entry reads like "a (All): text", showing the alias, then the field
                // name, then the resource description when there is one.
                yield return string.Format(CultureInfo.InvariantCulture, "{0} ({1}){2}", member.Alias ?? member.Field.Name, member.Field.Name,
                    member.Description == null ? string.Empty : ": " + member.Description);
            }
        }

        /// <summary>
        /// Reflection runs on every call. The public static fields of an enum type are exactly its
        /// named values.
        /// </summary>
        private IEnumerable<(FieldInfo Field, string Alias, string Description)> Members()
        {
            foreach (FieldInfo field in m_enumType.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                var alias = field.GetCustomAttribute<CliAliasAttribute>();
                var description = field.GetCustomAttribute<CliDescriptionAttribute>();
                yield return (field, alias == null ? null : alias.Alias, description == null ? null : description.Description);
            }
        }

        protected override object Parse(string text)
        {
            long result = 0;
            foreach (string part in text.Split(new[] { ',', ';', '|' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string name = part.Trim();
                // A part matches a member's alias or field name, ignoring case, and the first
                // match in field order wins.
                var member = Members().FirstOrDefault(m => string.Equals(m.Alias, name, StringComparison.OrdinalIgnoreCase) ||
                                                           string.Equals(m.Field.Name, name, StringComparison.OrdinalIgnoreCase));
                // When nothing matches, the default tuple has a null Field. The whole text, not
                // just the part, goes into the error.
                if (member.Field == null)
                    throw InvalidValue(text);
                // The member values are OR-ed as a long, so members 1 and 4 give 5. Text made only
                // of separators gives 0, which becomes the enum value 0.
                result |= Convert.ToInt64(member.Field.GetValue(null), CultureInfo.InvariantCulture);
            }
            return Enum.ToObject(m_enumType, result);
        }
    }

    /// <summary>
    /// A short name of an enumeration value of a CliEnumSwitch
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class CliAliasAttribute : Attribute
    {
        public CliAliasAttribute(string alias)
        {
            Alias = alias;
        }

        public string Alias { get; private set; }
    }

    /// <summary>
    /// The help text of an enumeration value, read from a resource
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class CliDescriptionAttribute : Attribute
    {
        public CliDescriptionAttribute(string resourceName, Type resourceType)
        {
            ResourceName = resourceName;
            ResourceType = resourceType;
        }

        public string ResourceName { get; private set; }

        public Type ResourceType { get; private set; }

        public string Description
        {
            get
            {
                // The static ResourceManager property, public or not, is looked up as generated
                // resource classes declare it.
                var property = ResourceType.GetProperty("ResourceManager", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                var manager = property == null ? null : property.GetValue(null) as ResourceManager;
                // Falls back to ResourceName when the type has no ResourceManager or the resource
                // holds no such string.
                return manager == null ? ResourceName : manager.GetString(ResourceName) ?? ResourceName;
            }
        }
    }

    /// <summary>
    /// An error of a command-line run with the return code the program ends with
    /// </summary>
    public class CliException : Exception
    {
        public CliException(int code, string message) : base(message)
        {
            Code = code;
        }

        public int Code { get; private set; }
    }
}
