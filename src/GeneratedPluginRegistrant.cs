/*
 * Connects seven native Flutter plugins to a Tizen app by binding their registration functions
 * from a shared library and calling each with a registrar. RegisterPlugins asks the registry for
 * one registrar per plugin name and passes it straight to the matching native function, one plugin
 * after another.
 */
using System.Runtime.InteropServices;
using Tizen.Flutter.Embedding;

internal class GeneratedPluginRegistrant
{
    /// <summary>
    /// Each DllImport binds a static extern to an exported symbol of flutter_plugins.so. The
    /// library and symbol are resolved on first call, so a missing library or entry point throws at
    /// that call, not when the class loads.
    /// </summary>
    [DllImport("flutter_plugins.so", EntryPoint = "DeviceInfoPlusTizenPluginRegisterWithRegistrar")]
    public static extern void DeviceInfoPlusTizenPluginRegisterWithRegistrar(FlutterDesktopPluginRegistrar registrar);

    [DllImport("flutter_plugins.so", EntryPoint = "NetworkInfoPlusTizenPluginRegisterWithRegistrar")]
    public static extern void NetworkInfoPlusTizenPluginRegisterWithRegistrar(FlutterDesktopPluginRegistrar registrar);

    [DllImport("flutter_plugins.so", EntryPoint = "PermissionHandlerTizenPluginRegisterWithRegistrar")]
    public static extern void PermissionHandlerTizenPluginRegisterWithRegistrar(FlutterDesktopPluginRegistrar registrar);

    [DllImport("flutter_plugins.so", EntryPoint = "SqflitePluginRegisterWithRegistrar")]
    public static extern void SqflitePluginRegisterWithRegistrar(FlutterDesktopPluginRegistrar registrar);

    [DllImport("flutter_plugins.so", EntryPoint = "WakelockTizenPluginRegisterWithRegistrar")]
    public static extern void WakelockTizenPluginRegisterWithRegistrar(FlutterDesktopPluginRegistrar registrar);

    [DllImport("flutter_plugins.so", EntryPoint = "PackageInfoPlusTizenPluginRegisterWithRegistrar")]
    public static extern void PackageInfoPlusTizenPluginRegisterWithRegistrar(FlutterDesktopPluginRegistrar registrar);

    [DllImport("flutter_plugins.so", EntryPoint = "VideoPlayerTizenPluginRegisterWithRegistrar")]
    public static extern void VideoPlayerTizenPluginRegisterWithRegistrar(FlutterDesktopPluginRegistrar registrar);

    /// <summary>
    /// Registrations run in the listed order. An exception from any call stops the plugins after it
    /// from being registered.
    /// </summary>
    public static void RegisterPlugins(IPluginRegistry registry)
    {
        // The string is the plugin name the registry uses to hand out a registrar for this plugin
        // alone.
        DeviceInfoPlusTizenPluginRegisterWithRegistrar(registry.GetRegistrarForPlugin("DeviceInfoPlusTizenPlugin"));
        NetworkInfoPlusTizenPluginRegisterWithRegistrar(registry.GetRegistrarForPlugin("NetworkInfoPlusTizenPlugin"));
        PermissionHandlerTizenPluginRegisterWithRegistrar(registry.GetRegistrarForPlugin("PermissionHandlerTizenPlugin"));
        SqflitePluginRegisterWithRegistrar(registry.GetRegistrarForPlugin("SqflitePlugin"));
        WakelockTizenPluginRegisterWithRegistrar(registry.GetRegistrarForPlugin("WakelockTizenPlugin"));
        PackageInfoPlusTizenPluginRegisterWithRegistrar(registry.GetRegistrarForPlugin("PackageInfoPlusTizenPlugin"));
        // Adding a plugin needs both an extern declaration above and a call in this method.
        VideoPlayerTizenPluginRegisterWithRegistrar(registry.GetRegistrarForPlugin("VideoPlayerTizenPlugin"));
    }
}
