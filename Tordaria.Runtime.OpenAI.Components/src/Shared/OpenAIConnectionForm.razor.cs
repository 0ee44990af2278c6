/*
 * Shows an editing dialog for an OpenAIModel whose render tree is built by hand in C# instead of
 * Razor markup. BuildRenderTree wraps a MudDialog around a MudForm, whose fields read from and
 * write back into the Model parameter through Value/ValueChanged pairs. The action buttons call
 * Cancel or Submit, and both close the cascaded dialog instance. Submit returns the same Model
 * object only after the form validates.
 */
using Tordaria.Runtime.OpenAI.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Tordaria.Runtime.OpenAI.Components.Shared;

public class OpenAIConnectionForm : ComponentBase {
    /// <summary>
    /// Supplied by the enclosing MudBlazor dialog, so the component must be opened through the
    /// dialog service or Submit and Cancel have no instance to close.
    /// </summary>
    [CascadingParameter] private IMudDialogInstance MudDialog { get; set; }
    
    /// <summary>
    /// Every field callback assigns straight into this instance, so edits stay on the caller's
    /// object even when the dialog is cancelled.
    /// </summary>
    [Parameter] public OpenAIModel? Model { get; set; }
    
    /// <summary>
    /// Set by the reference capture in BuildFormContent, so it holds no form until the first render
    /// has run.
    /// </summary>
    private MudForm _form;

    /// <summary>
    /// ValidateAsync must finish before IsValid is read, because IsValid reflects the latest
    /// validation pass. When either required text field is empty, the dialog stays open and the
    /// form shows its errors.
    /// </summary>
    private async Task Submit() {
        await _form.ValidateAsync();
        
        if (_form.IsValid) {
            MudDialog.Close(DialogResult.Ok(Model));
        }
    }

    private void Cancel() {
        MudDialog.Close(DialogResult.Cancel());
    }

    /// <summary>
    /// Sequence numbers are fixed per call site so the renderer can diff successive renders.
    /// Content and actions are passed as RenderFragment delegates and rendered inside the dialog's
    /// slots.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder) {
        builder.OpenComponent<MudBlazor.MudDialog>(0);
        builder.AddComponentParameter(1, "DialogContent", (RenderFragment)BuildFormContent);
        builder.AddComponentParameter(2, "DialogActions", (RenderFragment)BuildDialogActions);
        builder.CloseComponent();
    }

    private void BuildFormContent(RenderTreeBuilder builder) {
        builder.OpenComponent<MudForm>(0);
        builder.AddComponentParameter(1, "Model", Model);
        builder.AddComponentParameter(2, "ChildContent", (RenderFragment)BuildFields);
        // Reassigned on each render to the live MudForm, giving Submit a handle for validation.
        builder.AddComponentReferenceCapture(3, form => _form = (MudForm)form);
        builder.CloseComponent();
    }

    /// <summary>
    /// Sequence numbers run from 0 to 49 without repeats across all seven components. Nested label
    /// fragments restart at 0 because each fragment builds its own frame sequence.
    /// </summary>
    private void BuildFields(RenderTreeBuilder builder) {
        builder.OpenComponent<MudTextField<string>>(0);
        builder.AddComponentParameter(1, "Label", "Model ID");
        builder.AddComponentParameter(2, "Required", true);
        builder.AddComponentParameter(3, "Margin", Margin.Dense);
        builder.AddComponentParameter(4, "Variant", Variant.Outlined);
        // Value and ValueChanged together form a two-way binding, so typing updates Model.ModelId
        // and the next render feeds it back.
        builder.AddComponentParameter(5, "Value", Model.ModelId);
        builder.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Model.ModelId = value));
        builder.CloseComponent();

        builder.OpenComponent<MudTextField<string>>(7);
        builder.AddComponentParameter(8, "Label", "Display Name");
        builder.AddComponentParameter(9, "Required", true);
        builder.AddComponentParameter(10, "Margin", Margin.Dense);
        builder.AddComponentParameter(11, "Variant", Variant.Outlined);
        builder.AddComponentParameter(12, "Value", Model.DisplayName);
        builder.AddComponentParameter(13, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Model.DisplayName = value));
        builder.CloseComponent();

        // The integer slider edits MTemperature over 0 to 20 in steps of 1. Its label shows
        // Model.Temperature rather than the raw slider value.
        builder.OpenComponent<MudSlider<int>>(14);
        builder.AddComponentParameter(15, "Min", 0);
        builder.AddComponentParameter(16, "Max", 20);
        builder.AddComponentParameter(17, "Step", 1);
        // With Immediate set, ValueChanged fires while the thumb is dragged, so the label
        // re-renders live.
        builder.AddComponentParameter(18, "Immediate", true);
        builder.AddComponentParameter(19, "Value", Model.MTemperature);
        builder.AddComponentParameter(20, "ValueChanged", EventCallback.Factory.Create<int>(this, value => Model.MTemperature = value));
        builder.AddComponentParameter(21, "ChildContent", (RenderFragment)(label => {
            label.AddContent(0, "Temperature: ");
            label.AddContent(1, Model.Temperature);
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudText>(22);
        builder.AddComponentParameter(23, "Typo", Typo.button);
        builder.AddComponentParameter(24, "Class", "mud-text-secondary");
        builder.AddComponentParameter(25, "ChildContent", (RenderFragment)(text =>
            text.AddContent(0, "The temperature of the model. Increasing the temperature will make the model answer more creatively. (Default: 1.0)")));
        builder.CloseComponent();

        // Steps of 5 from 5 to 100 give 20 positions (5, 10, …, 100). Zero is not selectable for
        // MTopP.
        builder.OpenComponent<MudSlider<int>>(26);
        builder.AddComponentParameter(27, "Min", 5);
        builder.AddComponentParameter(28, "Max", 100);
        builder.AddComponentParameter(29, "Step", 5);
        builder.AddComponentParameter(30, "Immediate", true);
        builder.AddComponentParameter(31, "Value", Model.MTopP);
        builder.AddComponentParameter(32, "ValueChanged", EventCallback.Factory.Create<int>(this, value => Model.MTopP = value));
        builder.AddComponentParameter(33, "ChildContent", (RenderFragment)(label => {
            label.AddContent(0, "TopP: ");
            // The label shows TopP instead of MTopP, the integer the slider edits.
            label.AddContent(1, Model.TopP);
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudText>(34);
        builder.AddComponentParameter(35, "Typo", Typo.button);
        builder.AddComponentParameter(36, "Class", "mud-text-secondary");
        builder.AddComponentParameter(37, "ChildContent", (RenderFragment)(text =>
            text.AddContent(0, "A higher value (e.g., 0.95) will lead to more diverse text, while a lower value (e.g., 0.5) will generate more focused and conservative text. (Default: 1.0)")));
        builder.CloseComponent();

        // Plain boolean bindings have no Required flag, so these two checkboxes never block
        // validation.
        builder.OpenComponent<MudCheckBox<bool>>(38);
        builder.AddComponentParameter(39, "Label", "Support Images");
        builder.AddComponentParameter(40, "Dense", true);
        builder.AddComponentParameter(41, "Size", Size.Small);
        builder.AddComponentParameter(42, "Value", Model.SupportImages);
        builder.AddComponentParameter(43, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => Model.SupportImages = value));
        builder.CloseComponent();

        builder.OpenComponent<MudCheckBox<bool>>(44);
        builder.AddComponentParameter(45, "Label", "Support Files");
        builder.AddComponentParameter(46, "Dense", true);
        builder.AddComponentParameter(47, "Size", Size.Small);
        builder.AddComponentParameter(48, "Value", Model.SupportFiles);
        builder.AddComponentParameter(49, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => Model.SupportFiles = value));
        builder.CloseComponent();
    }

    private void BuildDialogActions(RenderTreeBuilder builder) {
        builder.OpenComponent<MudButton>(0);
        builder.AddComponentParameter(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
        builder.AddComponentParameter(2, "Color", Color.Error);
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Cancel")));
        builder.CloseComponent();

        builder.OpenComponent<MudButton>(4);
        // Submit is async, and the EventCallback awaits its task, so the dialog closes only after
        // validation completes.
        builder.AddComponentParameter(5, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
        builder.AddComponentParameter(6, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Submit")));
        builder.CloseComponent();
    }
}
