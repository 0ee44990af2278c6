namespace Microsoft.CodeAnalysis
{
    /// <summary>
    /// Declares EmbeddedAttribute locally so it can be applied within this assembly.
    /// </summary>
    internal sealed partial class EmbeddedAttribute: global::System.Attribute;
}
