// Stand-in for LegacyWrapper's wrapper configuration (which architecture the wrapper process runs as).
using LegacyWrapper.Client.Architecture;

namespace LegacyWrapper.Client.Architecture
{
    public enum TargetArchitecture
    {
        X86
    }
}

namespace LegacyWrapper.Client.Configuration
{
    public interface IWrapperConfig
    {
        TargetArchitecture TargetArchitecture { get; }
    }

    public sealed class WrapperConfigBuilder
    {
        private TargetArchitecture _architecture = Architecture.TargetArchitecture.X86;

        private WrapperConfigBuilder()
        {
        }

        public static WrapperConfigBuilder Create() => new WrapperConfigBuilder();

        public WrapperConfigBuilder TargetArchitecture(TargetArchitecture architecture)
        {
            _architecture = architecture;
            return this;
        }

        public IWrapperConfig Build() => new WrapperConfig(_architecture);

        private sealed class WrapperConfig : IWrapperConfig
        {
            public WrapperConfig(TargetArchitecture architecture)
            {
                TargetArchitecture = architecture;
            }

            public TargetArchitecture TargetArchitecture { get; }
        }
    }
}
