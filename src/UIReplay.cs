/*
 * Drives the replay overlay. Start fills in the enemy name and level, or hides them in a titan
 * assault, then refreshes the battle time label every half second. The buttons return to the
 * galaxy, clear the phase and start a wipe transition with the force flag set, or step the
 * playback speed. The end marker stays hidden until onEndReplay.
 */
using System;
using System.Collections;
using UnityEngine;

public class UIReplay : MonoBehaviour
{
    [SerializeField]
    private UILabel enemyNameLabel;
    [SerializeField]
    private UILabel enemyLevelLabel;
    [SerializeField]
    private UILabel battleTimeLabel;
    [SerializeField]
    private GameObject endObject;
    [SerializeField]
    private UILabel speedLabel;
    [SerializeField]
    private GameObject enemyInfoRoot;
    private BattleSystem battleSystem;

    private void Awake()
    {
        this.endObject.SetActive(false);
    }

    public static UIReplay create()
    {
        return SceneSystem.WORLD.GetComponent<SceneSystem>().instanceUI("ui/Panel (replay)").GetComponent<UIReplay>();
    }

    public void onClickBackToGalaxy()
    {
        UISystem.instance.onBackFromBattle();
    }

    public void onClickReplay()
    {
        SceneSystem.PHASE = SceneSystem.PHASE_NONE;
        SceneSystem.FORCE_FLAG = true;
        SceneTransition.wipeOut();
    }

    public void onEndReplay()
    {
        this.endObject.SetActive(true);
    }

    public void onSpeed()
    {
        int num = ReplaySystem.instance.incrementPlayTimeScale();
        // The label shows the returned scale, e.g. 2 gives "x2".
        this.speedLabel.text = "x" + num;
    }

    private void setTimeLabel()
    {
        // The value is negated and split into minutes and seconds: -125 becomes 125, shown as 2
        // minutes 5 seconds.
        int num = -this.battleSystem.getTimeLeftInt();
        int num2 = num / 60;
        int num3 = num - (num2 * 60);
        TimeSpan span = new TimeSpan(0, num2, num3);
        this.battleTimeLabel.text = TimeSystem.timeSpanToTime(span, true);
    }

    private IEnumerator Start()
    {
        PlayerInfoData playerData = SceneSystem.DATA.getPlayerInfoData(0);
        this.battleSystem = UnityEngine.Object.FindObjectOfType<BattleSystem>();
        if (SceneSystem.isTitanAssault)
        {
            this.enemyInfoRoot.SetActive(false);
        }
        else
        {
            this.enemyNameLabel.text = playerData.name;
            this.enemyLevelLabel.text = playerData.level.ToString();
        }
        // The loop never exits on its own. It stops only when the object is destroyed or
        // deactivated, which ends its coroutine.
        while (true)
        {
            this.setTimeLabel();
            yield return new WaitForSeconds(0.5f);
        }
    }
}
