/*
 * Sets a property by name through reflection, converting the value to the property's type first.
 */
using SelsaRen.DataGenerator.Objects;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace SelsaRen.Generate.Core.HelperMethods
{
    internal static class TestAppHelper
    {
        public static void SetValueEx(object target, string propertyName, object propertyValue)
        {

            var prop = target.GetType().GetProperty(propertyName);
            var type = prop.PropertyType;

            // For a Nullable property, null is assigned as is, and any other value is converted to
            // the underlying type, so "5" for an int? property becomes 5.
            if (type.IsGenericType && type.GetGenericTypeDefinition().Equals(typeof(Nullable<>)))
            {
                if (propertyValue == null)
                {
                    prop.SetValue(target, null, null);
                    return;
                }

                type = (new NullableConverter(prop.PropertyType)).UnderlyingType;
            }

            prop.SetValue(target, Convert.ChangeType(propertyValue, type), null);
            return;

        }
    }
}
