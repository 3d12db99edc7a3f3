// Stand-in for LegacyWrapper's proxy factory; no wrapper process or native library is there, so every call answers as with no device.
using System.Reflection;
using LegacyWrapper.Client.Configuration;

namespace LegacyWrapper.Client.Client
{
    public static class WrapperProxyFactory<TFunctions> where TFunctions : class, IDisposable
    {
        /// <summary>
        /// Returns an object implementing the library interface. No library can be loaded here, so
        /// each call fails the way a library with no device attached answers: integer results with
        /// all bits set (-1, uint.MaxValue), a null handle, ref counts set to 0, nothing else filled.
        /// </summary>
        public static TFunctions GetInstance(IWrapperConfig configuration)
        {
            return DispatchProxy.Create<TFunctions, NoDeviceProxy>();
        }
    }

    public class NoDeviceProxy : DispatchProxy
    {
        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            ParameterInfo[] parameters = targetMethod.GetParameters();
            for (int i = 0; i < parameters.Length; i++)
            {
                Type type = parameters[i].ParameterType;
                if (type.IsByRef && type.GetElementType().IsPrimitive)
                {
                    args[i] = Activator.CreateInstance(type.GetElementType());
                }
            }

            return Failure(targetMethod.ReturnType);
        }

        private static object Failure(Type type)
        {
            if (type == typeof(void) || !type.IsValueType)
                return null;
            if (type == typeof(uint))
                return uint.MaxValue;
            if (type == typeof(int))
                return -1;
            if (type == typeof(ulong))
                return ulong.MaxValue;
            if (type == typeof(long))
                return -1L;
            return Activator.CreateInstance(type);
        }
    }
}
