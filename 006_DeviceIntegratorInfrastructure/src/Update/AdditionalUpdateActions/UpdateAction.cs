/*
 * Abstract bases for update actions. Each gives subclasses a DLL registrator, a script runner and
 * a logger as protected members. A subclass picks Updateable for Up only, Downgradeable for Down
 * only, or UpdateAction for both.
 */
using DeviceIntegrator.Infrastructure.Update.AdditionalUpdateActions.ActionProviders;
using NLog;

namespace DeviceIntegrator.Infrastructure.Update.AdditionalUpdateActions
{
    public abstract class UpdateActionUtils
    {
        protected readonly IDllRegistrator Dll = new DllRegistrator();

        protected readonly IScriptRunner Script = new ScriptRunner();

        protected readonly ILogger Logger = LogManager.GetCurrentClassLogger();
    }

    public abstract class Updateable : UpdateActionUtils, IUpdateable
    {
        public abstract void Up();
    }

    public abstract class Downgradeable : UpdateActionUtils, IDowngradeable
    {
        public abstract void Down();
    }

    public abstract class UpdateAction : UpdateActionUtils, IUpdateAction
    {
        public abstract void Up();

        public abstract void Down();
    }
}
