namespace WinLep.Model
{
    /// <summary>
    /// What a Validator checks its rules against.
    /// </summary>
    internal abstract class ModelBase
    {
    }
}
