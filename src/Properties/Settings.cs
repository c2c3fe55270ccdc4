/*
 * Stores the window placement, with one rectangle per orientation, as a per-user setting reached
 * through a single shared instance that Synchronized wraps for use from several threads.
 */
namespace DPTopologyApp.Properties
{
    using GfxUIMetro;
    using System.Configuration;

    internal sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting]
        public GfxWindowProperties WindowPlacement
        {
            get { return (GfxWindowProperties)this["WindowPlacement"]; }
            set { this["WindowPlacement"] = value; }
        }
    }
}
