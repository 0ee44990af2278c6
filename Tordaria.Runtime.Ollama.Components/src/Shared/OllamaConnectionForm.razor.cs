/*
 * Builds, in code rather than markup, a MudBlazor dialog that edits an OllamaConnectionInfo in
 * place and returns it when the user submits. BuildRenderTree sets up the dialog shell, and the
 * content and action fragments then call small helpers that each emit one input bound to a Model
 * property through a setter lambda. Every field writes straight into Model as its value changes,
 * so the object holds the edits before Submit or Cancel runs. Submit validates through the MudForm
 * reference captured during rendering and closes the cascaded dialog with Model as the result only
 * when the form is valid.
 */
using Tordaria.Runtime.Ollama.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Tordaria.Runtime.Ollama.Components.Shared;

public class OllamaConnectionForm : ComponentBase
{
    /// <summary>
    /// Filled in by the reference capture in BuildDialogContent once the form renders, and Submit
    /// reads it from there; it stays unset until that first render.
    /// </summary>
    private MudForm _form = default!;

    [Parameter] public OllamaConnectionInfo Model { get; set; } = default!;
    /// <summary>
    /// Supplied by the dialog service that hosts this component, and it is the only way the
    /// component closes itself and hands back a result.
    /// </summary>
    [CascadingParameter] IMudDialogInstance MudDialog { get; set; } = default!;

    private async Task Submit()
    {
        // Validation runs first, so the three required text fields block submission while they are
        // empty.
        await _form.ValidateAsync();
        if (!_form.IsValid) return;

        // Returns the same Model instance the caller passed in, already changed by the field
        // setters.
        MudDialog.Close(DialogResult.Ok(Model));
    }

    /// <summary>
    /// Cancel only closes the dialog and restores nothing, so any edits already written into Model
    /// stay on that object.
    /// </summary>
    private void Cancel() => MudDialog.Close(DialogResult.Cancel());

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        // Explicit casts to RenderFragment turn the method groups into the delegate type that
        // MudDialog's slot parameters expect.
        builder.AddAttribute(1, "DialogContent", (RenderFragment)BuildDialogContent);
        builder.AddAttribute(2, "DialogActions", (RenderFragment)BuildDialogActions);
        builder.CloseComponent();
    }

    private void BuildDialogContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudForm>(0);
        builder.AddComponentParameter(1, "Model", Model);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)BuildFormContent);
        // The capture must be present because Submit calls ValidateAsync on this reference, and
        // without it _form would never be set.
        builder.AddComponentReferenceCapture(3, value => _form = (MudForm)value);
        builder.CloseComponent();
    }

    private void BuildFormContent(RenderTreeBuilder builder)
    {
        // Sequence numbers 0 to 2 are only starting points, because each helper opens its own
        // region.
        AddTextField(builder, 0, "Endpoint", Model.Endpoint, value => Model.Endpoint = value);
        AddTextField(builder, 1, "Model ID", Model.ModelId, value => Model.ModelId = value);
        AddTextField(builder, 2, "Display Name", Model.Name, value => Model.Name = value);

        // Built inline rather than through AddTextField because the API key is masked, has helper
        // text and is not marked Required, so it can stay empty.
        builder.OpenComponent<MudTextField<string>>(3);
        builder.AddComponentParameter(4, "InputType", InputType.Password);
        builder.AddComponentParameter(5, "Label", "API Key");
        builder.AddComponentParameter(6, "HelperText", "When using https://ollama.com as the endpoint");
        builder.AddComponentParameter(7, "Variant", Variant.Outlined);
        builder.AddComponentParameter(8, "Margin", Margin.Dense);
        builder.AddComponentParameter(9, "Value", Model.APIKey);
        builder.AddComponentParameter(10, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Model.APIKey = value));
        builder.CloseComponent();

        // The advanced sampling options sit inside one expansion panel, and their fragment keeps
        // sequence numbers separate from the outer tree.
        builder.OpenComponent<MudExpansionPanels>(11);
        builder.AddAttribute(12, "ChildContent", (RenderFragment)(panels =>
        {
            panels.OpenComponent<MudExpansionPanel>(0);
            panels.AddComponentParameter(1, "Text", "Advanced");
            panels.AddAttribute(2, "ChildContent", (RenderFragment)BuildAdvancedContent);
            panels.CloseComponent();
        }));
        builder.CloseComponent();

        AddCheckBox(builder, 13, "Supports Images", Model.SupportsImage, value => Model.SupportsImage = value);
        AddCheckBox(builder, 14, "Supports Files", Model.SupportsFile, value => Model.SupportsFile = value);
    }

    private void BuildAdvancedContent(RenderTreeBuilder builder)
    {
        // Picking an item passes its first tuple value to the setter, so choosing "1k" stores 1024
        // in NumPredict.
        AddSelect(builder, 0, "Tokens",
            "Maximum number of tokens to predict when generating text. (Default: 128)",
            Model.NumPredict, value => Model.NumPredict = value,
            (50, "50"), (128, "128"), (256, "256"), (512, "512"), (1024, "1k"), (2048, "2k"),
            (4096, "4k"), (8192, "8k"), (16384, "16k"), (32768, "32k"));

        // The stored values are round decimal numbers, so "4k" here stores 4000, unlike the 4096
        // used by the Tokens list.
        AddSelect(builder, 1, "Context Length",
            "Sets the size of the context window used to generate the next token. (Default: 4096)",
            Model.NumContext, value => Model.NumContext = value,
            (2000, "2k"), (4000, "4k"), (8000, "8k"), (16000, "16k"), (32000, "32k"), (64000, "64k"),
            (128000, "128k"), (256000, "256k"), (512000, "512k"), (1000000, "1M"));

        // The slider writes the integer MTemperature, while the caption shows Temperature, a
        // separate property on the model; with 0 to 12 in steps of 1 there are 13 positions.
        AddSlider(builder, 2, 0, 12, 1, Model.MTemperature, value => Model.MTemperature = value,
            "Temperature: ", Model.Temperature,
            "The temperature of the model. Increasing the temperature will make the model answer more creatively. (Default: 0.2)");

        // TopK is both the value written and the value shown; 10 to 100 in steps of 10 gives ten
        // positions.
        AddSlider(builder, 3, 10, 100, 10, Model.TopK, value => Model.TopK = value,
            "TopK: ", Model.TopK,
            "Reduces the probability of generating nonsense. A higher value (e.g. 100) will give more diverse answers, while a lower value (e.g. 10) will be more conservative. (Default: 40)");

        AddSlider(builder, 4, 5, 95, 5, Model.MTopP, value => Model.MTopP = value,
            "TopP: ", Model.TopP,
            "Works together with top-k. A higher value (e.g., 0.95) will lead to more diverse text, while a lower value (e.g., 0.5) will generate more focused and conservative text. (Default: 0.9)");

        AddSlider(builder, 5, 0, 90, 5, Model.MMinP, value => Model.MMinP = value,
            "MinP: ", Model.MinP,
            "Alternative to the topp, and aims to ensure a balance of quality and variety. The parameter _p represents the minimum probability for a token to be considered, relative to the probability of the most likely token. For example, with p=0.05 and the most likely token having a probability of 0.9, logits with a value less than 0.045 are filtered out. (Default: 0.0)");

        // The explicit string type argument is needed because the first item's value is null,
        // which cannot be inferred; choosing "Unused" stores null in Thinking.
        AddSelect<string>(builder, 6, "Thinking",
            "Only applicable to certain models. See Ollama for details.",
            Model.Thinking, value => Model.Thinking = value,
            (null!, "Unused"), ("low", "Low"), ("medium", "Medium"), ("high", "High"),
            ("true", "True"), ("false", "False"));
    }

    private void BuildDialogActions(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudButton>(0);
        builder.AddComponentParameter(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
        builder.AddComponentParameter(2, "Color", Color.Error);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Cancel")));
        builder.CloseComponent();

        // This button has no Color parameter, so it keeps MudButton's default look, while Cancel
        // is marked with the error color.
        builder.OpenComponent<MudButton>(4);
        builder.AddComponentParameter(5, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Submit")));
        builder.CloseComponent();
    }

    private void AddTextField(RenderTreeBuilder builder, int sequence, string label, string value, Action<string> setter)
    {
        // Opening a region gives the helper its own sequence-number space, so the same 0 to 6
        // numbers can repeat for each call without clashing in the diff of the outer tree.
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudTextField<string>>(0);
        builder.AddComponentParameter(1, "Label", label);
        builder.AddComponentParameter(2, "Required", true);
        builder.AddComponentParameter(3, "Variant", Variant.Outlined);
        builder.AddComponentParameter(4, "Margin", Margin.Dense);
        builder.AddComponentParameter(5, "Value", value);
        builder.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create(this, setter));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// The params tuples pair each stored value with its label, and T has to match the property
    /// type so that the setter and MudSelect&lt;T&gt; agree.
    /// </summary>
    private void AddSelect<T>(RenderTreeBuilder builder, int sequence, string label, string helperText,
        T value, Action<T> setter, params (T Value, string Text)[] items)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudSelect<T>>(0);
        builder.AddComponentParameter(1, "Dense", true);
        builder.AddComponentParameter(2, "Margin", Margin.Dense);
        builder.AddComponentParameter(3, "Label", label);
        builder.AddComponentParameter(4, "HelperText", helperText);
        builder.AddComponentParameter(5, "Value", value);
        builder.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create(this, setter));
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(options =>
        {
            // The loop emits every item with sequence 0, which is accepted inside a loop and keeps
            // the numbers constant across renders.
            foreach (var item in items)
            {
                options.OpenComponent<MudSelectItem<T>>(0);
                options.AddComponentParameter(1, "Value", item.Value);
                options.AddAttribute(2, "ChildContent", (RenderFragment)(content => content.AddContent(0, item.Text)));
                options.CloseComponent();
            }
        }));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// The value and its display are passed separately, so the caption can show a different
    /// property from the integer the slider edits.
    /// </summary>
    private void AddSlider(RenderTreeBuilder builder, int sequence, int min, int max, int step,
        int value, Action<int> setter, string caption, object displayValue, string description)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudSlider<int>>(0);
        builder.AddComponentParameter(1, "Min", min);
        builder.AddComponentParameter(2, "Max", max);
        builder.AddComponentParameter(3, "Step", step);
        // Immediate makes the setter run while the slider is dragged, so the caption updates live
        // rather than only on release.
        builder.AddComponentParameter(4, "Immediate", true);
        builder.AddComponentParameter(5, "Value", value);
        builder.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create(this, setter));
        // Both the caption and the description are added as raw markup, so they are inserted
        // without HTML encoding.
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(content =>
        {
            content.AddMarkupContent(0, caption);
            content.AddContent(1, displayValue);
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudText>(8);
        builder.AddComponentParameter(9, "Typo", Typo.caption);
        builder.AddComponentParameter(10, "Class", "mud-text-secondary");
        builder.AddAttribute(11, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(0, description)));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Checkboxes bind plain bool values, so there is no unset state, only true or false.
    /// </summary>
    private void AddCheckBox(RenderTreeBuilder builder, int sequence, string label, bool value, Action<bool> setter)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudCheckBox<bool>>(0);
        builder.AddComponentParameter(1, "Label", label);
        builder.AddComponentParameter(2, "Dense", true);
        builder.AddComponentParameter(3, "Size", Size.Small);
        builder.AddComponentParameter(4, "Value", value);
        builder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create(this, setter));
        builder.CloseComponent();
        builder.CloseRegion();
    }
}
