/*
 * Builds the settings page's ordered list of distinct named sections from the injected settings
 * components, and records whether any component has no section.
 */
using Tordaria.Extensions;
using Tordaria.Options;

using Microsoft.AspNetCore.Components;

using MudBlazor;

namespace Tordaria.Components.Pages
{
	public partial class Settings : ComponentBase
	{
		[Inject]
		private ComponentOptions _options { get; set; } = default!;

		private IEnumerable<string>? _sections;
		private bool _hasMiscellaneous { get; set; }

		protected override void OnInitialized()
		{
			// Deferred query: it is re-run on each enumeration, and Distinct keeps the section's
			// first position in the order.
			_sections = _options.GetSettingsComponents()
								.Where(x => !string.IsNullOrEmpty(x.Section))
								.OrderBy(x => x.Order)
								.Select(x => x.Section!)
								.Distinct();

			_hasMiscellaneous = _options.GetSettingsComponents().Any(x => string.IsNullOrEmpty(x.Section));
		}
	}
}
