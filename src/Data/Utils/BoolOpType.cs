/*
 * Comparison operators, plus Ignored, which is the default value.
 */
namespace Data.Utils
{
    public enum BoolOpType
    {
        Ignored,
        Equal,
        NotEqual,
        Greater,
        GreaterEqual,
        Lesser,
        LesserEqual
    }
}
