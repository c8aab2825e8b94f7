// Stand-in for DeepCopy.DeepCopier (DeepCopy library): copies through a Newtonsoft.Json round trip.
using Newtonsoft.Json;

namespace DeepCopy
{
    public static class DeepCopier
    {
        public static T Copy<T>(T original) => JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(original))!;
    }
}
