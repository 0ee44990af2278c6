using Microsoft.AspNetCore.Components;

namespace Tordaria.Components.Pages;

[Route("/app-setup")]
public partial class Setup : ComponentBase
{
	
}
