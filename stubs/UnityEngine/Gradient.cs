// Stand-in for Unity's Gradient (UnityEngine): color and alpha keys blended by time (0..1).
using System.Linq;

namespace UnityEngine
{
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    public class Gradient
    {
        private GradientColorKey[] colors = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        private GradientAlphaKey[] alphas = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        /// <summary>
        /// Hands out the stored array, so changes to it alter the gradient. Unity returns a copy.
        /// </summary>
        public GradientColorKey[] colorKeys => colors;

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            colors = colorKeys.OrderBy(k => k.time).ToArray();
            alphas = alphaKeys.OrderBy(k => k.time).ToArray();
        }

        /// <summary>Color at time (0..1), blending the two keys around it; the ends hold the first/last key.</summary>
        public Color Evaluate(float time)
        {
            // Always blends; Unity's Fixed mode has no counterpart here.
            var (i, j, t) = Segment(colors.Select(k => k.time).ToArray(), time);
            Color c = Color.Lerp(colors[i].color, colors[j].color, t);
            var (m, n, u) = Segment(alphas.Select(k => k.time).ToArray(), time);
            c.a = Mathf.Lerp(alphas[m].alpha, alphas[n].alpha, u);
            return c;
        }

        private static (int, int, float) Segment(float[] times, float time)
        {
            int last = times.Length - 1;
            if (time <= times[0]) return (0, 0, 0f);
            for (int k = 1; k <= last; k++)
                if (time <= times[k]) return (k - 1, k, (time - times[k - 1]) / (times[k] - times[k - 1]));
            return (last, last, 0f);
        }
    }
}
