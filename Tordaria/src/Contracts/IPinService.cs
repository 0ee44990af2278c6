/*
 * Contract for PIN setup, PIN verification and authorization, with an event carrying a bool.
 */
using System;
using System.Threading.Tasks;

namespace Tordaria.Contracts;

public interface IPinService
{
    event EventHandler<bool> AuthorizationChanged;

    bool IsAuthorized();
    bool HasPin();
    bool VerifyPin(string pin);
    Task<bool> AuthorizeAsync();
    Task ConfigureAsync();
}
