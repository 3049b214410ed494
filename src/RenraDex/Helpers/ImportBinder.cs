using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace RenraDex
{
    /// <summary>
    /// Lets the models' imports read back only what this program's export writes: its own types, primitives, enums,
    /// strings, decimal, DateTime, arrays of them, and the List/ObservableCollection (with IList and the collection's
    /// monitor) of the association table. Any other type ends in a SerializationException, which each import treats
    /// as an unreadable file.
    /// </summary>
    internal sealed class ImportBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type t = Type.GetType(typeName + ", " + assemblyName);
            if (t == null || !IsAllowed(t))
            {
                throw new SerializationException(typeName);
            }
            return t;
        }

        private static bool IsAllowed(Type t)
        {
            while (t.IsArray)
            {
                t = t.GetElementType();
            }
            if (t.IsGenericType)
            {
                Type def = t.GetGenericTypeDefinition();
                Type outer = def.DeclaringType ?? def;
                if (def.Assembly != typeof(ImportBinder).Assembly && outer != typeof(List<>) && outer != typeof(IList<>) && outer != typeof(ObservableCollection<>))
                {
                    return false;
                }
                foreach (Type arg in t.GetGenericArguments())
                {
                    if (!IsAllowed(arg))
                    {
                        return false;
                    }
                }
                return true;
            }
            // ComboKey's and MixButtomAssociate's PropertyChanged event fields are declared with that type, and the reader binds declared field types too.
            return t.Assembly == typeof(ImportBinder).Assembly || t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime) || t == typeof(System.ComponentModel.PropertyChangedEventHandler);
        }
    }
}
