/*
 * Opens one enumerator per generator over at most the first 100 rows, giving the preview writers
 * aligned columns of sample values.
 */
using System.Collections;
using System.Collections.Generic;

namespace SelsaRen.DataGenerator.OutputGenerators
{    
    public class PreviewData
    { 
        /// <summary>
        /// Created outputs IEnumerator objects for generators and returns the IEnumerator list to the caller.
        /// </summary>
        /// <param name="m_generators"></param>
        /// <returns></returns>
        internal static List<IEnumerator> Transfer(List<SelsaRen.DataGenerator.Generators.IGenerator> m_generators)
        {
            List<IEnumerator> preview = new List<IEnumerator>();
            // The row cap comes from the first generator alone: a Count of 250 gives 100, and a
            // Count of 40 gives 40. An empty list throws ArgumentOutOfRangeException here.
            int takeRows = (m_generators[0].Count > 100) ? 100 : m_generators[0].Count;

            foreach (SelsaRen.DataGenerator.Generators.IGenerator generator in m_generators)
            {
                IEnumerator enu = null;
                // Foreign-key values come from ForeignKeyHelper. If it returns null, a null entry
                // is still added, so list positions keep matching the generator list.
                if (generator is SelsaRen.DataGenerator.Generators.ForeignKeyGenerator)
                {
                    IEnumerator fkEnu = Helpers.ForeignKeyHelper.GetTopKeyData(generator as SelsaRen.DataGenerator.Generators.ForeignKeyGenerator, takeRows);
                    if (fkEnu != null)
                    {
                        enu = fkEnu;
                    }
                }
                else
                {
                    enu = generator.GetGeneratedData(takeRows);
                }

                preview.Add(enu);
            }
            return preview;
        }
    }

}
