/*
 * Declares an interface with an event, an async setter taking a connection id string, an async
 * string getter, and a void method.
 */
using System;
using System.Threading.Tasks;

namespace Tordaria.Contracts
{
    public interface ISetupService
    {
        event EventHandler<EventArgs> OnDefaultConnectionSet;
        Task SetDefaultConnectionId(string connectionId);

        Task<string> GetDefaultConnection();

        void InvokeDefaultConnectionSet();
    }
}
