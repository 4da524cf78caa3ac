/*
 * Shows a HUD shield icon while the gameplay shield is active and animates it with a DOTween
 * sequence. Initialize and the shield-changed callback both show or hide the icon according to
 * IsShieldActive. StartAnim builds a one-shot blink of scale pulses, replacing any sequence still
 * running. A collision replays the blink at once and hides the icon when it ends.
 */
using DG.Tweening;
using UnityEngine;

public class HUDShield : MonoBehaviour
{
    private Transform m_transform;

    private Sequence m_showSequence;

    public void Initialize()
    {
        m_transform = GetComponent<Transform>();
        var gameplayInfo = Singleton<GameplayInfo>.Instance;
        // Unregistering first stops repeated Initialize calls, such as the one on each level
        // start, from adding the handler twice.
        gameplayInfo.UnRegisterShieldChanged(OnShieldStatusChanged);
        gameplayInfo.RegisterShieldChanged(OnShieldStatusChanged);
        if(gameplayInfo.IsShieldActive())
        {
            OnShow();
        }
        else
        {
            OnHide();
        }
    }

    private void OnShow()
    {
        gameObject.SetActive(true);
        StartAnim(1.0f);
    }

    /// <summary>
    /// Kills any previous sequence without completing it, so its callback does not run. It then
    /// waits fWait and plays four shrink-and-grow pairs, each step followed by
    /// SHIELD_SHOW_DURATION, ending at full scale; total time is fWait + 8 × (SHIELD_SCALE_DURATION
    /// + SHIELD_SHOW_DURATION).
    /// </summary>
    private void StartAnim(float fWait, TweenCallback callBack = null)
    {
        if(m_showSequence != null)
        {
            m_showSequence.Kill(false);
        }
        m_showSequence = DOTween.Sequence();
        m_showSequence.AppendInterval(fWait);
        m_showSequence.Append(m_transform.DOScale(0.0f, IGUtils.Constants.SHIELD_SCALE_DURATION));
        m_showSequence.AppendInterval(IGUtils.Constants.SHIELD_SHOW_DURATION);
        m_showSequence.Append(m_transform.DOScale(1.0f, IGUtils.Constants.SHIELD_SCALE_DURATION));
        m_showSequence.AppendInterval(IGUtils.Constants.SHIELD_SHOW_DURATION);
        m_showSequence.Append(m_transform.DOScale(0.0f, IGUtils.Constants.SHIELD_SCALE_DURATION));
        m_showSequence.AppendInterval(IGUtils.Constants.SHIELD_SHOW_DURATION);
        m_showSequence.Append(m_transform.DOScale(1.0f, IGUtils.Constants.SHIELD_SCALE_DURATION));
        m_showSequence.AppendInterval(IGUtils.Constants.SHIELD_SHOW_DURATION);
        m_showSequence.Append(m_transform.DOScale(0.0f, IGUtils.Constants.SHIELD_SCALE_DURATION));
        m_showSequence.AppendInterval(IGUtils.Constants.SHIELD_SHOW_DURATION);
        m_showSequence.Append(m_transform.DOScale(1.0f, IGUtils.Constants.SHIELD_SCALE_DURATION));
        m_showSequence.AppendInterval(IGUtils.Constants.SHIELD_SHOW_DURATION);
        m_showSequence.Append(m_transform.DOScale(0.0f, IGUtils.Constants.SHIELD_SCALE_DURATION));
        m_showSequence.AppendInterval(IGUtils.Constants.SHIELD_SHOW_DURATION);
        m_showSequence.Append(m_transform.DOScale(1.0f, IGUtils.Constants.SHIELD_SCALE_DURATION));
        m_showSequence.AppendInterval(IGUtils.Constants.SHIELD_SHOW_DURATION);
        if(callBack != null)
        {
            m_showSequence.AppendCallback(callBack);
        }
        m_showSequence.SetLoops(1, LoopType.Restart);
    }

    public void OnCollisionStarted()
    {
        // Only an icon that is already visible plays the collision blink, and it deactivates when
        // the blink finishes.
        if(gameObject.activeSelf)
        {
            StartAnim(0.0f, delegate{
                gameObject.SetActive(false);
            });
        }
    }

    private void OnHide()
    {
        gameObject.SetActive(false);
    }

    private void OnDestroy() 
    {
        // Stops the tween before unregistering; the null check keeps teardown working when the
        // singleton is gone.
        if(m_showSequence != null)
        {
            m_showSequence.Kill(false);
        }
        var gameplayInfo = Singleton<GameplayInfo>.Instance;
        if(gameplayInfo != null)
        {
            gameplayInfo.UnRegisterShieldChanged(OnShieldStatusChanged);
        }
    }

    private void OnShieldStatusChanged(float fProc)
    {
        // fProc is ignored; visibility follows IsShieldActive only.
        var gameplayInfo = Singleton<GameplayInfo>.Instance;
        if(gameplayInfo.IsShieldActive())
        {
            OnShow();
        }
        else
        {
            OnHide();
        }
    }
}
