/*
 * Top gameplay bar that wires the shield, level number, coin counter and pause button to
 * GameplayInfo and WindowFactory, and forwards game events to them.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class HUDTopPanel : MonoBehaviour
{
    public HUDShield m_shield;

    public HUDLevel m_levelIndicator;

    public HUDCoins m_coins;

    public ButtonBase m_pauseButton;

    private Transform m_transform;
    public void Initialize()
    {
        m_shield.Initialize();
        m_levelIndicator.Initialize(Singleton<GameplayInfo>.Instance.GetDisplayCurrentLevelNo());
        m_coins.Initialize(Singleton<GameplayInfo>.Instance.m_save.m_nAvailableCoins, OnOpenShop);
        m_pauseButton.Initialize(OnPausePressed);
        // m_transform is cached last, so ShakeAnim works only after Initialize.
        m_transform = GetComponent<Transform>();
    }

    public void OnCollisionStarted()
    {
        m_shield.OnCollisionStarted();
    }

    public void OnGameStarted()
    {
        m_levelIndicator.OnGameStarted();
    }

    private void OnOpenShop()
    {
        WindowFactory.CreateAndShowShopPage();
    }

    private void OnPausePressed()
    {
        // The pause menu receives GoToPackagesMenu as its callback.
        WindowFactory.CreateAndShowPauseMenu(Singleton<GameController>.Instance.GoToPackagesMenu);
    }

    public void OnEndLevel()
    {

    }

    public void OnLevelStarted()
    {
        // Refreshes the level number and reruns shield setup, which rechecks the shield state.
        m_levelIndicator.Initialize(Singleton<GameplayInfo>.Instance.GetDisplayCurrentLevelNo());
        m_shield.Initialize();
    }

    public void OnLevelFinished()
    {

    }

    public void ShakeAnim()
    {
        // Shakes with strength 10, vibrato 20 and randomness 90 for the collision duration.
        m_transform.DOShakePosition(IGUtils.Constants.COLLISION_EXPLOSIION_DURATION, 10f, 20, 
        90f);
    }
}
