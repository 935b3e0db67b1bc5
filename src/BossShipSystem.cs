/*
 * Runs a boss encounter as a small state machine held in the static PHASE property, whose setter
 * starts the speech for the taunt and player-wins phases. Start picks the waiting phase when the
 * first enemy data entry has a non-zero "boss" flag. Update then polls every 0.2 s for the enemy
 * capital and freezes it until the taunt speech ends. Once battle starts, it polls for the player
 * capital before unfreezing the boss. Speech handlers are chained through the shown character's
 * DESTROY_EVENT.
 */
using UnityEngine;

public class BossShipSystem : MonoBehaviour
{
	public static BossShipSystem instance;
	public GameObject playerCapital;
	public GameObject enemyCapital;
	public GameObject dock;
	public GameObject updateDockButton;

	public const int PHASE_NONE = -1;
	public const int PHASE_WAITING = 0;
	public const int PHASE_BATTLE_TAUNT = 1;
	public const int PHASE_BATTLING = 2;
	public const int PHASE_PLAYER_WINS = 3;
	public const int PHASE_PLAYER_LOSES = 4;

	/// <summary>
	/// The setter calls methods on instance, so instance must be assigned before PHASE becomes the
	/// taunt or player-wins phase; Start assigns it before touching PHASE.
	/// </summary>
	public static int _PHASE = PHASE_NONE;
	public static int PHASE
	{ 
		get{
			return _PHASE;
		}
		set{
			_PHASE = value;
			switch(_PHASE){
			case PHASE_WAITING:
				break;
			case PHASE_BATTLE_TAUNT:
				instance.beginBattleSpeech();
				break;
			case PHASE_BATTLING:
				break;
			case PHASE_PLAYER_WINS:
				instance.beginPlayerWinsSpeech();
				break;
			case PHASE_PLAYER_LOSES:
				break;
			}
		} 
	}

	private bool awaitingStart = true;
	/// <summary>
	/// Seconds since the last poll; the waiting and battling phases share it, and it resets to zero
	/// after each 0.2 s check.
	/// </summary>
	private float time = 0f;
	private CharacterActionable character;
	private Movable bossMovable;
	private AIEnemyCapitalBehaviour bossBehaviour;

	public static bool requiresUpgrade = false;	

	private void Start()
	{
		instance = this;
		// A missing enemy data list, or a zero "boss" flag on its first entry, means no boss
		// fight, so the tutorial system is attached straight away instead.
		if(SceneSystem.DATA.dataList[(int)DataSystem.DataType.Enemy] != null && SceneSystem.DATA.dataList[(int)DataSystem.DataType.Enemy][0]["boss"].AsInt != 0){
			PHASE = PHASE_WAITING;			
		}else{
			PHASE = PHASE_NONE;
			this.gameObject.AddComponent<AdvancedTutorialSystem>();
		}
	}

	private void Update()
	{
		switch(PHASE){
		case PHASE_WAITING:
			if(awaitingStart){
				time += Time.deltaTime;
				if(time >= 0.2f){
					foreach(Status stat in Status.getAllStatusObject()){
						if(stat.alliance == Status.TYPE_ENEMY && stat.idType == Status.ID_TYPE_CAPITAL){
							enemyCapital = stat.gameObject;
							break;
						}
					}
					// If no enemy capital exists yet, awaitingStart stays true and the search
					// repeats on the next 0.2 s poll.
					if(enemyCapital != null){
						awaitingStart = false;
						bossMovable = enemyCapital.GetComponent<Movable>();
						// The boss cannot move or act until reenableEnemyCapital turns both
						// components back on.
						bossMovable.enabled = false;
						bossBehaviour = enemyCapital.GetComponent<AIEnemyCapitalBehaviour>();
						bossBehaviour.enabled = false;

						PHASE = PHASE_BATTLE_TAUNT;
					}
					time = 0f;
				}
			}
			break;
		case PHASE_BATTLING:
			if(playerCapital == null){
				time += Time.deltaTime;
				if(time >= 0.2f){
					Status[] statusList = (Status[])GameObject.FindObjectsOfType(typeof(Status));
					for(int i=0;i < statusList.Length;i++){
						if(Status.getIDType((int)statusList[i].id) == Status.ID_TYPE_CAPITAL && statusList[i].alliance == Status.TYPE_PLAYER){
							// No break here, so when several player capitals match, the last one
							// in the list is kept.
							playerCapital = statusList[i].gameObject;
						}
					}
					time = 0f;
					if(playerCapital != null){
						reenableEnemyCapital();
					}
				}
			}
			break;
		}
	}

	public void beginBattleSpeech()
	{
		// The two-message taunt is shown only the first time; once tutorial 1001 is saved, later
		// fights skip straight to battle.
		if(AdvancedTutorialSystem.isExecTutorial(1001)){
			beginBattle();
		}else{
			string[] names = new string[] { Localizable.parse("TUTORIAL_GET_NEW_CS_MSG_1"), Localizable.parse("TUTORIAL_GET_NEW_CS_MSG_2") };
			character = CharacterActionable.addCharacterMessagesWithDelay(names, 1, 1, 0.0f);
			// Battle starts only when the message character is destroyed, which means after the
			// speech ends.
			character.DESTROY_EVENT += beginBattle;
			AdvancedTutorialSystem.saveTutorial(1001);
		}
	}

	public void beginPlayerWinsSpeech()
	{
		if(AdvancedTutorialSystem.isExecTutorial(1002)){
			playerUIVictory();
		}else{
			string[] names = new string[] { Localizable.parse("TUTORIAL_GET_NEW_CS_MSG_3"), Localizable.parse("TUTORIAL_GET_NEW_CS_MSG_4") };
			character = CharacterActionable.addCharacterMessagesWithDelay(names, 1, 1, 1.0f);
			character.DESTROY_EVENT += playerUIVictory;
			AdvancedTutorialSystem.saveTutorial(1002);
		}
	}
	
	private void beginBattle()
	{
		// character can be null when beginBattle is called directly after a saved tutorial;
		// unsubscribing keeps the handler from firing twice.
		if(character != null){
			character.DESTROY_EVENT -= beginBattle;
		}
		this.gameObject.AddComponent<AdvancedTutorialSystem>();
		PHASE = PHASE_BATTLING;
	}

	private void reenableEnemyCapital()
	{
		if(enemyCapital != null){
			bossMovable.enabled = true;
			bossBehaviour.enabled = true;
		}
	}

	private void playerUIVictory()
	{
		if(character != null){
			character.DESTROY_EVENT -= playerUIVictory;
		}
		BattleResultSystem battleResultSystem = GameObject.FindObjectOfType(typeof(BattleResultSystem)) as BattleResultSystem;
		if(battleResultSystem != null){
			battleResultSystem.addResultUI();
		}
	}
}
