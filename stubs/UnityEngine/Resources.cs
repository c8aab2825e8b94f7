// Stand-in for Unity's Resources: the project's asset folders are missing art here, so each folder holds one blank
// placeholder asset of the type asked for, made on first load and kept.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> assets = new Dictionary<(string, Type), Object>();

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            if (!assets.TryGetValue((path, systemTypeInstance), out var asset))
            {
                asset = (Object)Activator.CreateInstance(systemTypeInstance, true);
                asset.name = path;
                assets[(path, systemTypeInstance)] = asset;
            }
            return new[] { asset };
        }
    }
}
