// Stand-in for UnityEngine's Animator, AnimatorStateInfo, StateMachineBehaviour,
// ScriptableObject, AnimationCurve and Keyframe. The animator plays nothing: it holds the
// parameters set and records triggers and the state played.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        public int fullPathHash { get; internal set; }
        public float normalizedTime { get; internal set; }
    }

    public class Animator : Behaviour
    {
        public float speed = 1f;
        public readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        /// <summary>Every trigger set, in order.</summary>
        public readonly List<string> triggers = new List<string>();
        AnimatorStateInfo state;

        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && v is bool b && b;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public void SetTrigger(string name) => triggers.Add(name);
        /// <summary>
        /// The layer index is ignored: every layer reports the one state last given to Play, unlike
        /// Unity, which keeps each layer's own state.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => state;
        public void Play(int stateNameHash, int layer, float normalizedTime) =>
            state = new AnimatorStateInfo { fullPathHash = stateNameHash, normalizedTime = normalizedTime };
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T { name = "" };
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
        }
    }

    /// <summary>Keys joined by cubic Hermite segments from their tangents, as Unity evaluates them.</summary>
    public class AnimationCurve
    {
        readonly List<Keyframe> keys = new List<Keyframe>();

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float slope = (valueEnd - valueStart) / (timeEnd - timeStart);
            var curve = new AnimationCurve();
            curve.AddKey(new Keyframe(timeStart, valueStart, slope, slope));
            curve.AddKey(new Keyframe(timeEnd, valueEnd, slope, slope));
            return curve;
        }

        /// <summary>
        /// A key at a time already present is inserted after the existing one, unlike Unity, which
        /// adds nothing and returns -1.
        /// </summary>
        public int AddKey(Keyframe key)
        {
            int i = keys.FindIndex(k => k.time > key.time);
            if (i < 0) i = keys.Count;
            keys.Insert(i, key);
            return i;
        }

        public float Evaluate(float time)
        {
            if (keys.Count == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Count; i++)
            {
                Keyframe a = keys[i - 1], b = keys[i];
                if (time > b.time) continue;
                float dt = b.time - a.time, s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
                return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * a.outTangent * dt
                    + (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * b.inTangent * dt;
            }
            return keys[keys.Count - 1].value;
        }
    }
}
