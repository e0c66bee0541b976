// Stand-in for Post Processing (a Unity package): a volume's profile with its effect settings and
// their overridable parameters. Nothing is rendered; the host reads the values.
using System.Collections.Generic;

namespace UnityEngine.Rendering.PostProcessing
{
    public class PostProcessVolume : MonoBehaviour
    {
        public PostProcessProfile sharedProfile;
    }

    public class PostProcessProfile : Object
    {
        readonly List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();

        public T AddSettings<T>() where T : PostProcessEffectSettings, new()
        {
            T setting = new T();
            settings.Add(setting);
            return setting;
        }

        public T GetSetting<T>() where T : PostProcessEffectSettings { return (T)settings.Find(s => s is T); }
    }

    public class PostProcessEffectSettings
    {
        public BoolParameter enabled = new BoolParameter { value = true };
    }

    public sealed class DepthOfField : PostProcessEffectSettings
    {
        public FloatParameter focusDistance = new FloatParameter { value = 10f };
    }

    public class ParameterOverride<T>
    {
        public T value;

        public void Override(T x) { value = x; }
    }

    public sealed class FloatParameter : ParameterOverride<float> { }

    public sealed class BoolParameter : ParameterOverride<bool> { }
}
