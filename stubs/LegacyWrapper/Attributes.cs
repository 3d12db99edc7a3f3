// Stand-in for LegacyWrapper's attributes that mark an interface as calls into a native library.
namespace LegacyWrapper.Client.Attributes
{
    /// <summary>Names the native library whose functions the interface's methods call.</summary>
    [AttributeUsage(AttributeTargets.Interface)]
    public sealed class LegacyDllImportAttribute : Attribute
    {
        public LegacyDllImportAttribute(string libraryName)
        {
            LibraryName = libraryName;
        }

        public string LibraryName { get; }
    }

    /// <summary>Marks a method as a call of the library function of the same name.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class LegacyDllMethodAttribute : Attribute
    {
    }

    /// <summary>Marks a ref array parameter that is passed to the library as the array itself.</summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class DontPassRefAttribute : Attribute
    {
    }
}
