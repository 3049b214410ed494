/*
 * Declares an empty class whose only member is a constructor that does nothing, so it holds no
 * state.
 */
using System.IO.Ports;
using System.Windows.Threading;
using System.Windows;
using Helpers;
using System.Security.Cryptography;
using System.Management;
using System.Windows.Media.Animation;

namespace InternalStub
{
    class EmptyHolder
    {
        public EmptyHolder()
        {

        }
    }
}
