using System;
using System.Threading.Tasks;

namespace QuareFen.Threading
{
    public delegate Task AsyncEventHandler<TEventArgs>(object? sender, TEventArgs eventArgs);

    public delegate Task AsyncEventHandler(object? sender, EventArgs eventArgs);
}
