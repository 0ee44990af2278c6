namespace Tordaria.Attributes;

/// <summary>
/// Marks a property of a KernelComponentBase that is filled from the Kernel's services.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class KernelInjectAttribute : Attribute
{
}
