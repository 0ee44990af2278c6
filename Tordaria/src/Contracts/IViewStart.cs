/*
 * Contract that supplies a Tordaria.Models.ViewStart through one parameterless method.
 */
namespace Tordaria.Contracts;

public interface IViewStart
{
    Tordaria.Models.ViewStart GetViewStart();
}
