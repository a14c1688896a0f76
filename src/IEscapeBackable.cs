/// <summary>
/// Declares one parameterless action for the escape or back button.
/// </summary>
public interface IEscapeBackable
{
    void EscapeButtonAction();
}
