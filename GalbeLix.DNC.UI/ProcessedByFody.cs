// ReSharper disable CheckNamespace
// ReSharper disable InconsistentNaming

internal class ProcessedByFody
{
    /// <summary>
    /// Constants naming the Fody and Costura versions that processed this assembly.
    /// </summary>
    internal const string FodyVersion = "2.0.0";
    internal const string Costura = "1.6.2.0";
}
// ReSharper restore InconsistentNaming
// ReSharper restore CheckNamespace
