/*
 * Assigns a value to a named public property of any object by reflection, first converting the
 * value to the property's type, and does nothing if no property has that name.
 */
using System;
using System.Data.SqlTypes;
using System.Reflection;

namespace SelsaRen.DataGenerator.Helpers
{
	public class PropertyControlHelper
	{
		public static void SetValueEx(object target, string propertyName, object propertyValue)
		{
			var targetObjPropertyInfo = target.GetType().GetProperty(propertyName);

			if (targetObjPropertyInfo == null)
				return;

			var conversionType = targetObjPropertyInfo.PropertyType;

			// For Nullable<T> properties, a null value clears the property, and any other value is
			// converted to T.
			if (conversionType.IsGenericType && conversionType.GetGenericTypeDefinition().Equals(typeof(Nullable<>)))
			{
				if (propertyValue == null)
				{
					targetObjPropertyInfo.SetValue(target, null, null);
					return;
				}
				conversionType = new System.ComponentModel.NullableConverter(targetObjPropertyInfo.PropertyType).UnderlyingType;
			}

			// A decimal is wrapped first, because Convert.ChangeType cannot turn a decimal into
			// SqlDecimal.
			if (conversionType == typeof(SqlDecimal) && propertyValue is decimal)
			{
				propertyValue = new SqlDecimal((decimal)propertyValue);
			}

			// Enums take either a member name, parsed case-sensitively, or an integral value.
			if (conversionType.IsEnum)
				targetObjPropertyInfo.SetValue(target, propertyValue is string ? Enum.Parse(conversionType, (string)propertyValue) : Enum.ToObject(conversionType, propertyValue), null);
			else
				targetObjPropertyInfo.SetValue(target, Convert.ChangeType(propertyValue, conversionType), null);
		}
	}
}
