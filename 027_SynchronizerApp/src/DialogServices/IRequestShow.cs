/*
 * Lets an object ask its host to show it by raising RequestShow.
 */
using System;

namespace SynchronizerApp.DialogServices
{
    public interface IRequestShow
    {
        event Action RequestShow;
    }
}
