namespace SelsaRen.DataGenerator.Generators
{
    /// <summary>
    /// Whether regular expression generators give their counter's sequence instead of random values
    /// </summary>
    public static class CounterHelper
    {
        public static bool IsSequentialRegex { get; set; }
    }
}
