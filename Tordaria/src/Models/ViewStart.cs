/*
 * Declares an empty class; it holds no data and no behavior.
 */
namespace Tordaria.Models;

public class ViewStart
{
}
