/*
 * A predefined generator for string columns that returns each source line unchanged as the
 * generated value.
 */
using System;
using SelsaRen.DataGenerator.Objects;
using SelsaRen.DataGenerator.Logging;



namespace SelsaRen.DataGenerator.Generators.Predefined
{
	[Serializable]
	public class VarCharPredefinedGenerator: BasePredefinedGenerator<string>
	{
		protected override string GetValue(string item)
		{
			return item;
		}
	}
}
