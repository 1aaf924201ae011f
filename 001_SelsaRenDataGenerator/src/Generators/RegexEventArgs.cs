using System;

namespace SelsaRen.DataGenerator.Generators
{
  /// <summary>
  /// Container for native Python regex validation error.
  /// </summary>
  public class RegexEventArgs : EventArgs
  {
    /// <summary>
    /// Creates an instance of the <see cref="RegexEventArgs"/> class
    /// with a provided value determining validity of the native Python regex expression.
    /// </summary>
    /// <param name="isIncorrect">Boolean value determining validity of the native Python regex expression.</param>
    public RegexEventArgs(bool isIncorrect)
    {
      // True means the expression failed syntax validation. The setter is private, so the value
      // stays fixed after construction.
      IsIncorrectSyntax = isIncorrect;
    }

    /// <summary>
    /// Gets a Boolean value determining validity of the native Python regex expression.
    /// </summary>
    public bool IsIncorrectSyntax { get; private set; }
  }
}
