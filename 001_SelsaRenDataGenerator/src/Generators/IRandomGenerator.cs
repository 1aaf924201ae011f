namespace SelsaRen.DataGenerator.Generators
{
	/// <summary>
	/// Represents methods that all generators that can have random data should implement
	/// </summary>
	public interface IRandomGenerator
	{
		/// <summary>
		/// Gets or sets seed value for generator
		/// </summary>
		int Seed { get; set; }

		/// <summary>
		/// Gets or sets whether generator should generate only unique values
		/// </summary>
		bool Unique { get; set; }

		/// <summary>
		/// Randomizes seed value for random number
		/// </summary>
		void RandomizeSeed();
	}
}
