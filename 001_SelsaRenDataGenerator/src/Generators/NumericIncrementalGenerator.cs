/*
 * Supplies decimal addition to the incremental base class, which steps values from StartValue by
 * Increment toward MaxValue.
 */
using System;
using SelsaRen.DataGenerator.Generators.Incremental;

namespace SelsaRen.DataGenerator.Generators
{
    public class NumericIncrementalGenerator : BaseIncrementalCompartibleGenerator<Decimal>
    {
        public NumericIncrementalGenerator()
            : base()
        {
            // The defaults start at 0, step by 1, stop at 999 and have Loop switched on.
            StartValue = 0;
            MaxValue = 999;
            Increment = 1;
            Loop = true;
        }

        protected override decimal Add(decimal a, decimal b)
        {
            return a + b;
        }
    }
}
