using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;

namespace Library.Network
{
    /// <summary>
    /// Base of every packet. On the wire a packet is one line: its type name, a space, then its fields as JSON.
    /// </summary>
    public abstract class Packet
    {
        private static readonly Dictionary<string, Type> Types = new Dictionary<string, Type>();
        private static readonly Dictionary<(Type, Type), MethodInfo> Handlers = new Dictionary<(Type, Type), MethodInfo>();

        static Packet()
        {
            foreach (Type type in typeof(Packet).Assembly.GetTypes())
                if (type.IsSubclassOf(typeof(Packet)) && !type.IsAbstract)
                    Types[WireName(type)] = type;
        }

        /// <summary>"C." or "S." and the type's name: how a packet's type is named on the wire.</summary>
        private static string WireName(Type type) => (type.Namespace.EndsWith(".ClientPackets") ? "C." : "S.") + type.Name;

        public string Encode()
        {
            return WireName(GetType()) + " " + JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Reads one line written by <see cref="Encode"/>; returns null for a type that neither packet namespace holds.
        /// </summary>
        public static Packet Decode(string line)
        {
            int split = line.IndexOf(' ');
            if (split < 0 || !Types.TryGetValue(line.Substring(0, split), out Type type)) return null;

            return (Packet)JsonConvert.DeserializeObject(line.Substring(split + 1), type);
        }

        /// <summary>
        /// Calls the handler's method named Process whose one parameter is this packet's type; a handler that is a Type
        /// has its static methods searched. Returns false when the handler has none.
        /// </summary>
        public bool Dispatch(object handler)
        {
            Type handlerType = handler as Type ?? handler.GetType();
            (Type, Type) key = (handlerType, GetType());
            MethodInfo method;
            lock (Handlers)
                if (!Handlers.TryGetValue(key, out method))
                    Handlers[key] = method = handlerType.GetMethod("Process", BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { GetType() }, null);

            if (method == null) return false;

            try
            {
                method.Invoke(method.IsStatic ? null : handler, new object[] { this });
            }
            catch (TargetInvocationException ex)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            }
            return true;
        }
    }
}
