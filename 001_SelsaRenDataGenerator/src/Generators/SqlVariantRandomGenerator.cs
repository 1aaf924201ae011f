/*
 * Produces values of mixed types: for each slot it picks one kind at random, builds a new
 * single-value generator of that kind, reads its first generated item and stores it as an object.
 * Each sub-generator is configured with Count = 1 only, plus variable length and a maximum for
 * binary and character data, so all other settings stay at that generator's defaults. SqlDecimal
 * results are unwrapped to decimal before storage. Unique is not consulted, and each call fills
 * all cnt slots.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlTypes;
using SelsaRen.DataGenerator.Enums;

namespace SelsaRen.DataGenerator.Generators
{
    [Serializable]
    public class SqlVariantRandomGenerator : BaseCachedRandomGenerator<object>
    {
        #region Private vars
        
        /// <summary>
        /// Each member except Total names a kind the switch below can produce; Total serves only as
        /// the exclusive upper bound of the random pick, so a new kind must be placed before it and
        /// given a matching case.
        /// </summary>
        private enum SqlVariantTypes
        {
            VarBinary,
            VarChar,
            Date,
            DateTime2,
            Time,
            TimeStamp,
            BigInt,
            Bit,
            Decimal,
            Float,
            Int,
            Money,
            Real,
            SmallInt,
            SmallMoney,
            TinyInt,
            UniqueIdentifier,
            Total
        }

        #endregion Private vars

        #region Protected methods

        protected override int FillValuesLocal(object[] values, int cnt)
        {
            for (int i = 0; i < cnt; i++)
            {
                // Next(0, Total) returns 0 through 16, so each of the 17 kinds is equally likely
                // and Total itself is never drawn.
                SqlVariantTypes CurrentType = (SqlVariantTypes)randomGenerator.Next(0, (int)SqlVariantTypes.Total);
                object ResultValue = null;
                // A fresh generator instance is built for every slot, so settings on one slot's
                // generator do not carry over to the next.
                IGenerator Generator = null;

                switch (CurrentType)
                {
                    case SqlVariantTypes.VarBinary:
                         // Binary values vary from the generator's default minimum length of 1 up
                         // to 4000 bytes.
                         Generator = new VarBinaryRandomGenerator
                         {
                            Count = 1, 
                            VariableLength = true,
                            MaxLength =  4000
                         };
                        break;

                    case SqlVariantTypes.VarChar:
                        // Character values vary in length up to 8000, with the remaining settings
                        // taken from the VarChar generator's defaults.
                        Generator = new VarCharRandomGenerator
                        {
                            Count = 1, 
                            VariableLength = true,
                            MaxLength =  8000
                        };
                        break;

                    case SqlVariantTypes.Date:
                        // This and the following cases set only Count, so ranges and precision are
                        // each generator's defaults; for example times run from 00:00:00 to
                        // 23:59:59 and money from 0 to 1E14 with two decimals.
                        Generator = new DateRandomGenerator
                        {
                            Count = 1
                        };
                        break;

                    case SqlVariantTypes.DateTime2:
                         Generator = new DateTime2RandomGenerator
                        {
                            Count = 1
                        };
                        break;

                    case SqlVariantTypes.Time:
                         Generator = new TimeRandomGenerator
                        {
                            Count = 1
                        };
                        break;

                    case SqlVariantTypes.TimeStamp:
                         Generator = new TimeStampRandomGenerator
                        {
                            Count = 1
                        };
                        break;

                    case SqlVariantTypes.BigInt:
                         Generator = new BigIntRandomGenerator
                        {
                            Count = 1
                        };
                        break;

                    case SqlVariantTypes.Bit:
                         Generator = new BitRandomGenerator
                        {
                            Count = 1
                        };
                        break;

                    case SqlVariantTypes.Decimal:
                         Generator = new DecimalRandomGenerator
                        {
                            Count = 1
                        };
                        break;

                    case SqlVariantTypes.Float:
                         Generator = new FloatRandomGenerator
                        {
                            Count = 1
                        };
                        break;

                    case SqlVariantTypes.Int:
                         Generator = new IntRandomGenerator
                        {
                            Count = 1
                        };
                        break;

                    case SqlVariantTypes.Money:
                         Generator = new MoneyRandomGenerator
                        {
                            Count = 1
                        };
                        break;

                    case SqlVariantTypes.Real:
                         Generator = new RealRandomGenerator
                        {
                            Count = 1
                        };
                        break;

                    case SqlVariantTypes.SmallInt:
                         Generator = new SmallIntRandomGenerator
                        {
                            Count = 1
                        };
                        break;

                    case SqlVariantTypes.SmallMoney:
                         Generator = new SmallMoneyRandomGenerator
                        {
                            Count = 1
                        };
                        break;

                    case SqlVariantTypes.TinyInt:
                         Generator = new TinyIntRandomGenerator
                        {
                            Count = 1
                        };
                        break;

                    case SqlVariantTypes.UniqueIdentifier:
                         Generator = new UniqueIdentifierRandomGenerator
                        {
                            Count = 1												
                        };
                        break;
                }
                // Each of the 17 kinds that can be drawn has a case above, so Generator is always
                // assigned here; a single MoveNext positions the enumeration on its first item.
                IEnumerator generatedValues = Generator.GetGeneratedData(-1);
                generatedValues.MoveNext();
                ResultValue = generatedValues.Current;

                // Convert SqlDecimal to decimal, because ADO.net doesn't know what to do with a SqlDecimal
                if (ResultValue is SqlDecimal)
                    ResultValue = ((SqlDecimal)ResultValue).Value;

                // The boxed value's runtime type differs from slot to slot according to the kind
                // drawn.
                values[i] = ResultValue;
            }

            return cnt;
        }

        #endregion Protected methods

     }
}
