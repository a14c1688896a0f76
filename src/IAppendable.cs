/*
 * Lets a type write its own text into a StringBuilder that the caller passes in.
 */
using System.Text;

public interface IAppendable
{
    StringBuilder AppendTo(StringBuilder builder);
}
