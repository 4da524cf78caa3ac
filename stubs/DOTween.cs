// Stand-in for DOTween (DG.Tweening): the sequences and transform tweens that the scripts call. Tweens
// really move their transform over time (linearly); the Host advances them each frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum LoopType
    {
        Restart
    }

    public class Tween
    {
        internal float m_fDuration;
        private float m_fElapsed;
        private bool m_bStarted;
        private Action m_onStart;
        private Action<float> m_apply;

        /// <summary>
        /// A tween plays from the next frame on, unless a sequence takes it.
        /// </summary>
        internal Tween(float fDuration, Action onStart, Action<float> apply)
        {
            m_fDuration = fDuration;
            m_onStart = onStart;
            m_apply = apply;
            DOTween.s_tweens.Add(this);
        }

        /// <summary>
        /// Plays fDeltaTime more; gives the time left over once complete, or -1 while it runs.
        /// </summary>
        internal virtual float Run(float fDeltaTime)
        {
            if(!m_bStarted)
            {
                m_bStarted = true;
                m_onStart?.Invoke();
            }
            m_fElapsed += fDeltaTime;
            // Progress here is linear, while DOTween eases with OutQuad by default.
            m_apply?.Invoke(m_fDuration > 0 ? Math.Min(1, m_fElapsed / m_fDuration) : 1);
            return m_fElapsed >= m_fDuration ? m_fElapsed - m_fDuration : -1;
        }

        internal virtual void Rewind()
        {
            m_fElapsed = 0;
            m_bStarted = false;
        }

        /// <summary>
        /// The complete argument is ignored, so the tween stops where it is; DOTween with complete
        /// set to true first jumps the tween to its end.
        /// </summary>
        public void Kill(bool complete = false)
        {
            DOTween.s_tweens.Remove(this);
        }
    }

    public class Sequence : Tween
    {
        private List<Tween> m_steps = new List<Tween>();
        private int m_nStep;
        private int m_nLoops = 1;

        internal Sequence() : base(0, null, null)
        {
        }

        public Sequence Append(Tween tween)
        {
            DOTween.s_tweens.Remove(tween);
            m_steps.Add(tween);
            return this;
        }

        public Sequence AppendInterval(float interval) => Append(new Tween(interval, null, null));

        public Sequence AppendCallback(TweenCallback callback) => Append(new Tween(0, () => callback(), null));

        public Sequence SetLoops(int loops, LoopType loopType)
        {
            m_nLoops = loops;
            return this;
        }

        internal override float Run(float fDeltaTime)
        {
            for(; m_nStep < m_steps.Count; m_nStep ++)
            {
                fDeltaTime = m_steps[m_nStep].Run(fDeltaTime);
                if(fDeltaTime < 0)
                {
                    return -1;
                }
            }
            if(m_nLoops == 1)
            {
                return fDeltaTime;
            }
            m_nLoops --;
            Rewind();
            return -1;
        }

        internal override void Rewind()
        {
            m_nStep = 0;
            m_steps.ForEach(s => s.Rewind());
        }
    }

    public static class DOTween
    {
        internal static List<Tween> s_tweens = new List<Tween>();

        public static Sequence Sequence() => new Sequence();

        internal static void Step(float fDeltaTime)
        {
            foreach(var tween in s_tweens.ToArray())
            {
                if(s_tweens.Contains(tween) && tween.Run(fDeltaTime) >= 0)
                {
                    s_tweens.Remove(tween);
                }
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tween DOScale(this Transform target, float endValue, float duration)
        {
            Vector3 from = default;
            return new Tween(duration, () => from = target.localScale, f => target.localScale = Vector3.Lerp(from, new Vector3(endValue, endValue, endValue), f));
        }

        public static Tween DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping)
        {
            float fFrom = 0;
            return new Tween(duration, () => fFrom = target.localPosition.y, f =>
            {
                float y = Mathf.Lerp(fFrom, endValue, f);
                target.localPosition = new Vector3(target.localPosition.x, snapping ? (float)Math.Round(y) : y, target.localPosition.z);
            });
        }

        /// <summary>
        /// Shakes around the start position, turning vibrato times with up to randomness degrees off the
        /// opposite side, the strength fading to nothing at the end.
        /// </summary>
        public static Tween DOShakePosition(this Transform target, float duration, float strength, int vibrato, float randomness)
        {
            Vector3 from = default;
            var random = new System.Random();
            return new Tween(duration, () => from = target.localPosition, f =>
            {
                double fAngle = (Math.Floor(f * vibrato) * 180 + random.NextDouble() * randomness) * Math.PI / 180;
                float fStrength = strength * (1 - f);
                target.localPosition = from + new Vector3((float)Math.Cos(fAngle) * fStrength, (float)Math.Sin(fAngle) * fStrength, 0);
            });
        }
    }
}
