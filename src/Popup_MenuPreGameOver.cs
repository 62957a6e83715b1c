/*
 * Offers to continue a level that has run out of moves in exchange for gems. When the popup is
 * enabled it works out the share of targets cleared and shows a "so close" ribbon above 65%. Play
 * either resumes the game or sends the player to the gems shop. Closing moves on to the
 * out-of-balls popup, which leads to game over.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Popup_MenuPreGameOver : Popup
{
    public GameObject ribbon;

     public void OnEnable()
    {
        // Example: 7 of 10 targets gives 0.7, which is above the threshold, so the ribbon shows; 6
        // of 10 gives 0.6, so it stays hidden.
        float progress = (float)GamePlay.Instance.TargetCounter / (float)GamePlay.Instance.TotalTargets;
        ribbon.SetActive(progress > 0.65f); //если почти прошел
    }

    public void Play()
    {
        SoundBase.PlayOneShot(SoundBase.Instance.ok3);
        // The cost is 14 gems for 5 extra shots. The check and SpendGems use the same constant, so
        // the balance cannot go negative here.
        if (InitScript.user.gems.count >= 14)
        {
            Hide();
            InitScript.user.SpendGems(14);
            GamePlay.Instance.LimitAmount += 5;
            GamePlay.Instance.GameStatus = GameStatus.Playing;
            // The game resumes in this order: the status goes back to Playing, then the mesh
            // moves, a ball is created and a rainbow booster is pushed onto the catapult.
            Mover.Instance.MoveMesh();
            Catapult.Instance.CreateBallForBox();
            GameObject boost = Instantiate(BoostersPicker.Instance.boosterRainbow_prefab, Vector3.zero, Quaternion.identity);
            // The bonus rainbow is marked with spendBooster false because it is given with the
            // purchase rather than taken from the player's stock.
            boost.GetComponent<Booster>().spendBooster =false;
            Catapult.Instance.PushBoosterToCatapult(boost.GetComponent<Ball>());

            // The ribbon's visible state is reused as the analytics label, so the event records
            // whether the player was close to winning.
            EventsTracker.Instance.TrackShopNeedMoreBubbles(LevelData.level, ribbon.activeSelf ? "So Close" : "Normal", LevelData.levelType);
        }
        else
        {
            BuyGems();
        }
    }

    public void BuyGems()
    {
        Popups_Base.Instance.MenuGemsShop.Show();
    }

    public override void CloseMenu()
    {
        SoundBase.PlayOneShot(SoundBase.Instance.cancel);
        Hide();
        Popups_Base.Instance.MenuOutOfBalls.Show();
    }
}
