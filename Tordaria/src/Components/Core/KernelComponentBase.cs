using System.Reflection;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.SemanticKernel;
using Tordaria.Attributes;

namespace Tordaria.Components.Core;

/// <summary>
/// A component that works on one Kernel: its [KernelInject] properties, private ones too, are
/// filled from Kernel.Services before OnInitialized runs.
/// </summary>
public abstract class KernelComponentBase : ComponentBase
{
    [Parameter]
    public Kernel Kernel { get; set; } = null!;

    public override Task SetParametersAsync(ParameterView parameters)
    {
        parameters.SetParameterProperties(this);
        for (var type = GetType(); type != typeof(KernelComponentBase); type = type.BaseType!)
        {
            foreach (var p in type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                                  .Where(x => x.IsDefined(typeof(KernelInjectAttribute))))
                p.SetValue(this, Kernel.Services.GetRequiredService(p.PropertyType));
        }
        return base.SetParametersAsync(ParameterView.Empty);
    }
}
