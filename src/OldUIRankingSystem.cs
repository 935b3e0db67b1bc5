/*
 * Drives a tabbed ranking popup with league, alliance, player and friend panels. A click goes
 * through buttonClickHandler to updateID, which sets the phase, asks SceneSystem.DATA for any
 * ranking not yet cached, and redraws through updateUI. Lists are built later: refresh copies the
 * node for the current phase from the Ranking data list into a cached field and redraws, this time
 * letting the show methods clone list items from a hidden template. FindChildDeep finds labels
 * nested at any depth for the league header.
 */
using UnityEngine;

using SimpleJSON;

public class OldUIRankingSystem : MonoBehaviour
{
	/// <summary>
	/// The phase values also serve as keys into dataList[(int)DataSystem.DataType.Ranking] in refresh, for example MY_RANKING 1
	/// reads key "1".
	/// </summary>
	private const int ALLIANCE_RANKING = 0;
	private const int MY_RANKING = 1;
    private const int FRIEND_RANKINGS = 2;
    private const int LEAGUE_RANKINGS = 3;
    /// <summary>
    /// These are request types for getRanking. Their numbers match the dataList[(int)DataSystem.DataType.Ranking] keys refresh
    /// reads back: 0 alliances, 1 global, 2 local, 3 leagues.
    /// </summary>
    private const int RANKING_TYPE_ALLIANCES = 0;
    private const int RANKING_TYPE_GLOBAL_PLAYERS = 1;
    private const int RANKING_TYPE_LOCAL_PLAYERS = 2;
    private const int RANKING_TYPE_LEAGUES = 3;
    
	public GameObject baseUI;
	public GameObject allianceRankingUI;
	public GameObject myRankingUI;
    public GameObject friendRankingsUI;
	public GameObject leagueRankingUI;
    public GameObject leagueRulesUI;
    
	public GameObject allianceRankingListItem;
	public GameObject myRankingListItem;
	public GameObject leagueRankingListItem;
	
    /// <summary>
    /// Picks global or local player rankings in the MY_RANKING phase; only the two view buttons
    /// change it.
    /// </summary>
    private bool viewGlobalRanking = true;
	/// <summary>
	/// The clicked tab is disabled so the active tab can't be pressed again, and tabs[0] starts
	/// disabled for the league tab shown first.
	/// </summary>
	public UIButton[] tabs;

	/// <summary>
	/// Holds one of the four phase constants and decides which panel updateUI shows and which cache
	/// refresh fills.
	/// </summary>
	private int phase;
	/// <summary>
	/// Set when a ranking request is sent; while true, the show methods reveal their panel but skip
	/// building lists until refresh clears it.
	/// </summary>
	private bool didRequestPlayerRanking = false;
	/// <summary>
	/// Alliance and player caches are requested only while null, so each is fetched once per popup;
	/// league data is requested again and re-read on every visit.
	/// </summary>
	private JSONNode allianceRankingData = null;
	private JSONNode playerRankingData = null;
	private JSONNode playerLocalRankingData = null;
	private JSONNode leagueRankingData = null;
	private bool didBuildAllianceRanking = false;
	
	
	// Initialization code belongs here.
	void Start()
	{
        // The popup opens on the league tab and asks for league rankings at once, but the list
        // only appears after refresh.
        this.phase = LEAGUE_RANKINGS;
        SceneSystem.DATA.getRanking(RANKING_TYPE_LEAGUES);
        this.tabs[0].isEnabled = false;
        this.gameObject.transform.localPosition = new Vector3(0f, 0f, -300f);
        this.disableAllUI();
        this.baseUI.SetActive(true);
    }

    public void buttonClickHandler()
    {
        // This runs for every button wired here, not only tabs; a button that is not in tabs
        // leaves all tabs enabled.
        foreach (UIButton button in this.tabs)
        {
            if (button == UIButton.current)
            {
                button.isEnabled = false;
            }
            else
            {
                button.isEnabled = true;
            }
        }

        GameObject go = UIButton.current.gameObject;
        this.baseUI.SetActive(true);

        // Destroy is deferred to the end of the frame, so updateID still runs after the popup is
        // closed.
        if (go.name == "Button (closeAlliance)")
        {
            this.closeButtonHandler();
        }

        this.updateID(go);
    }

	// Sub-methods
	private void disableAllUI()
	{
		this.allianceRankingUI.SetActive(false);
        this.myRankingUI.SetActive(false);
        this.friendRankingsUI.SetActive(false);
		this.leagueRankingUI.SetActive(false);
	}

	private void updateID(GameObject go)
	{
        // The view buttons leave the phase unchanged, so the MY_RANKING branch below checks the
        // cache for the newly chosen view.
        switch (go.name)
        {
            case "Button (tab1)":
                this.phase = LEAGUE_RANKINGS;
                break;

            case "Button (tab2)":
                this.phase = ALLIANCE_RANKING;
                break;  
                      
            case "Button (tab3)":
                this.phase = MY_RANKING;
                break;
                
            case "Button (tab4)":
                this.phase = FRIEND_RANKINGS;
                break;
                
            case "Button (closeRankings)":
                this.closeButtonHandler();
                break;	
			}
        
		// Global Ranking  클릭시 Ranking 출력 분기처리
		if (go.name == "Button (viewGlobalRankings)") {
            this.viewGlobalRanking = true;
			
		}
		// My Local Ranking  클릭시 Ranking 출력 분기처리
		if (go.name == "Button (viewLocalRankings)") {
            this.viewGlobalRanking = false;
			
		}

        // A request goes out only for a cache that is still null; FRIEND_RANKINGS sends none.
        if (this.phase == ALLIANCE_RANKING)
		{
            if (this.allianceRankingData == null)
            {
				this.didRequestPlayerRanking = true;
                SceneSystem.DATA.getRanking(RANKING_TYPE_ALLIANCES);
            }
		}
		
		else if (this.phase == MY_RANKING)
		{
            if (this.viewGlobalRanking && this.playerRankingData == null)
            {
				this.didRequestPlayerRanking = true;
                SceneSystem.DATA.getRanking(RANKING_TYPE_GLOBAL_PLAYERS);
            } else if (!this.viewGlobalRanking && this.playerLocalRankingData == null) {
                this.didRequestPlayerRanking = true;
                SceneSystem.DATA.getRanking(RANKING_TYPE_LOCAL_PLAYERS);
            }
		}
		else if (this.phase == LEAGUE_RANKINGS)
		{
            // League rankings are requested on every visit, whatever is cached.
            SceneSystem.DATA.getRanking(RANKING_TYPE_LEAGUES);
		}

		this.updateUI();
	}

	private void updateUI()
	{
        this.leagueRulesUI.SetActive(false);

		switch (this.phase)
		{
            case ALLIANCE_RANKING:
                this.showAllianceRankingUI();
                break;
                
			case MY_RANKING:
				this.showMyRankingUI();
                break;
                
            case FRIEND_RANKINGS:
                this.showFriendRankingUI();
                break;
                
			case LEAGUE_RANKINGS:
				this.showLeagueRankingUI();
				break;
		}
	}

	private void closeButtonHandler()
	{
		UISystem.popBlockingUI();
		Destroy(this.gameObject);
	}

	private void showAllianceRankingUI()
	{
		// Without data it returns before disableAllUI, so the panel shown before stays visible.
		if (this.allianceRankingData == null)
		{
			Debug.LogWarning("No alliance ranking data");
			return;
		}
		
		this.disableAllUI();
		this.allianceRankingUI.SetActive(true);
        if (this.didRequestPlayerRanking)
        {
            return;
        }

        // The alliance list is built once per popup; later visits only show it again.
        if (!this.didBuildAllianceRanking)
        {
			this.buildRankingList(this.allianceRankingData["ranking"], this.allianceRankingListItem, 300f);
            this.didBuildAllianceRanking = true;
        }

		// Status and Timable are replaced on each show; the new Status gets a fixed built
		// timestamp, and the new Timable gets the panel's time label.
		Destroy(this.allianceRankingUI.GetComponent<Status>());
		Destroy(this.allianceRankingUI.GetComponent<Timable>());
		this.allianceRankingUI.AddComponent<Status>().built = "2014-10-29 00:00:00";
		this.allianceRankingUI.AddComponent<Timable>().timeLabel = this.allianceRankingUI.transform.FindChild("Label (time)").GetComponent<UILabel>();
	}
	
	private void showMyRankingUI()
	{
        // While the cache for the chosen view is empty, the method returns and leaves the earlier
        // panel on screen until refresh supplies the node.
        if (this.viewGlobalRanking && this.playerRankingData == null)
        {
            Debug.LogWarning("No player ranking data - requesting...");
            return;
        }
        else if (!this.viewGlobalRanking && this.playerLocalRankingData == null) {
            Debug.LogWarning("No player ranking data - requesting...");
            return;
        }

		this.disableAllUI();
		this.myRankingUI.SetActive(true);
        if (this.didRequestPlayerRanking)
        {
            return;
        }

        // Unlike the alliance list, the player list is rebuilt on every show, with a visible
        // height of 494.
        if (this.viewGlobalRanking) {
            this.buildRankingList(this.playerRankingData["ranking"], this.myRankingListItem, 494f);
        }
        else if (!this.viewGlobalRanking) {
            this.buildRankingList(this.playerLocalRankingData["ranking"], this.myRankingListItem, 494f);
        }
	}
    
    private void showFriendRankingUI()
    {
        this.disableAllUI();
        this.friendRankingsUI.SetActive(true);
    }

	private void showLeagueRankingUI()
	{
		this.disableAllUI();
		this.leagueRankingUI.SetActive(true);
        
        // dataList[(int)DataSystem.DataType.League] holds the current and next league info; if it is null, the header and list
        // are left as they were.
        JSONNode leagueData = SceneSystem.DATA.dataList[(int)DataSystem.DataType.League];
		if (leagueData == null)
		{
			return;
		}

        // The header is filled only when a current league entry exists; the range label joins
        // rangeMin and rangeMax with a hyphen.
        if (leagueData["current"] != null)
        {
            Transform root = OldUIRankingSystem.FindChildDeep(
                this.transform,
                "Panel (leagueRankingUI)/GameObject (header)",
                -1
            );

            OldUIRankingSystem.FindChildDeep(root, "Label (leagueName)", -1).GetComponent<UILabel>().text = (string)leagueData["current"]["name"];
            OldUIRankingSystem.FindChildDeep(root, "Label (range)", -1).GetComponent<UILabel>().text = string.Format(
                "{0}-{1}",
                leagueData["current"]["rangeMin"],
                leagueData["current"]["rangeMax"]
            );

            Transform resourceBonus = OldUIRankingSystem.FindChildDeep(root, "ResourceBonus", -1);
            this.updateResourceBonus(resourceBonus, leagueData["current"]);
        }

        if (leagueData["next"] != null)
        {
            Transform root = OldUIRankingSystem.FindChildDeep(
                this.transform,
                "Panel (leagueRankingUI)/NextLeague",
                -1
            );

            OldUIRankingSystem.FindChildDeep(root, "Label (leagueName)", -1).GetComponent<UILabel>().text = (string)leagueData["next"]["name"];
            // For the next league, the NextLeague container itself is the root searched for the
            // bonus labels.
            this.updateResourceBonus(root, leagueData["next"]);
        }

		// The header can be filled before league ranking data exists; only the list waits for
		// leagueRankingData.
		if (this.leagueRankingData == null)
		{
			return;
		}

		this.buildLeagueRankingList(
            this.leagueRankingData["ranking"], this.leagueRankingListItem, 344f
        );
	}

    private void updateResourceBonus(Transform root, JSONNode leagueData)
    {
        // Each of the three bonus labels is searched for at any depth under root and filled from
        // the matching resource field.
        OldUIRankingSystem.FindChildDeep(root, "Label (resource1Bonus)", -1).GetComponent<UILabel>().text = leagueData["resource1"].ToString();
        OldUIRankingSystem.FindChildDeep(root, "Label (resource2Bonus)", -1).GetComponent<UILabel>().text = leagueData["resource2"].ToString();
        OldUIRankingSystem.FindChildDeep(root, "Label (resource3Bonus)", -1).GetComponent<UILabel>().text = leagueData["resource3"].ToString();
    }

	// Private methods
	private void buildRankingList(JSONNode node, GameObject cloneItem, float scrollHeight)
	{
		// Destroy others.
		GameObject parent = cloneItem.transform.parent.transform.gameObject;
		// Every sibling of the template except the template is destroyed; the removal takes effect
		// at frame end.
		foreach (Transform child in parent.transform)
		{
			if (child.gameObject != cloneItem)
			{
				Destroy(child.gameObject);
			}
		}

		// The template is activated so clones start active, and it is hidden again after the loop.
		cloneItem.SetActive(true);

		int i = 0;
		for (i = 0; i < node.Count; i++)
		{
			GameObject go = UnityEngine.Object.Instantiate(cloneItem) as GameObject;
			go.transform.parent = cloneItem.transform.parent.transform;
			// Item i sits 80 units per index below the template, e.g. i = 3 is 240 lower, and its
			// number label shows i + 1.
			go.transform.localPosition = cloneItem.transform.localPosition + new Vector3(0f, -i * 80, 0f);
			go.transform.localScale = Vector3.one;
			go.name = "GameObject (listItem)";
			go.transform.FindChild("Label (number)").GetComponent<UILabel>().text = string.Empty + (i + 1);
			go.transform.FindChild("Label (name)").GetComponent<UILabel>().text = node[i]["name"] == null ? "?" : node[i]["name"].ToString();
			// The member count is shown over a fixed 50; missing fields fall back to "?" for the
			// name and "0" for members and score.
			go.transform.FindChild("Label (members)").GetComponent<UILabel>().text = node[i]["members"] == null ? "0" : node[i]["members"].Count + "/50";
			go.transform.FindChild("Label (score)").GetComponent<UILabel>().text = node[i]["trophies"] == null ? "0" : node[i]["trophies"].ToString();

            // Player lists use the same layout, so in MY_RANKING the member labels are removed
            // from each clone.
            if (this.phase == MY_RANKING)
            {
                Destroy(go.transform.FindChild("Label (members)").gameObject);
                Destroy(go.transform.FindChild("Label (membersTitle)").gameObject);
            }
		}
		
		cloneItem.SetActive(false);
		
		// Add scrollable.
		Destroy(parent.GetComponent<Scrollable>());
		// Any old Scrollable is replaced so the new scroll range takes effect.
		Scrollable scrollable = parent.AddComponent<Scrollable>();
		scrollable.allowX = false;
		scrollable.allowY = true;
		// After the loop i equals node.Count, so 10 items with height 494 give 800 - 494 = 306,
		// while 5 items give a negative value that is clamped to 0.
		scrollable.maxScrollY = (i * 80 - scrollHeight);

		if (scrollable.maxScrollY < 0f)
		{
			scrollable.maxScrollY = 0f;
		}
	}

	/// <summary>
	/// Uses the same layout and scroll rules as buildRankingList but sets only number, name and
	/// trophy score.
	/// </summary>
	private void buildLeagueRankingList(JSONNode node, GameObject cloneItem, float scrollHeight)
	{
		// Destroy others.
		GameObject parent = cloneItem.transform.parent.transform.gameObject;
		foreach (Transform child in parent.transform)
		{
			if (child.gameObject != cloneItem)
			{
				Destroy(child.gameObject);
			}
		}

		cloneItem.SetActive(true);

		int i = 0;
		for (i = 0; i < node.Count; i++)
		{
			GameObject go = UnityEngine.Object.Instantiate(cloneItem) as GameObject;
			go.transform.parent = cloneItem.transform.parent.transform;
			go.transform.localPosition = cloneItem.transform.localPosition + new Vector3(0f, -i * 80, 0f);
			go.transform.localScale = Vector3.one;
			go.name = "GameObject (listItem)";
			go.transform.FindChild("Label (number)").GetComponent<UILabel>().text = string.Empty + (i + 1);
			go.transform.FindChild("Label (name)").GetComponent<UILabel>().text = node[i]["name"] == null ? "?" : node[i]["name"].ToString();
            go.transform.FindChild("Label (score)").GetComponent<UILabel>().text = node[i]["trophies"] == null ? "0" : node[i]["trophies"].ToString();
		}
		
		cloneItem.SetActive(false);
		
		// Add scrollable.
		Destroy(parent.GetComponent<Scrollable>());
		Scrollable scrollable = parent.AddComponent<Scrollable>();
		scrollable.allowX = false;
		scrollable.allowY = true;
		scrollable.maxScrollY = (i * 80 - scrollHeight);

		if (scrollable.maxScrollY < 0f)
		{
			scrollable.maxScrollY = 0f;
		}
	}
	
	// Public methods
	public void refresh()
	{
        // Copies the node for the current phase from the Ranking entry of
        // SceneSystem.DATA.dataList; local player rankings come from key "2".
        if (this.phase == ALLIANCE_RANKING)
        {
            if (this.allianceRankingData == null)
            {
                this.allianceRankingData = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Ranking][ALLIANCE_RANKING.ToString()];
            }
        }
        else if (this.phase == MY_RANKING)
        {
            if (this.viewGlobalRanking && this.playerRankingData == null)
            {
                this.playerRankingData = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Ranking][MY_RANKING.ToString()];
            }
            else if (!this.viewGlobalRanking && this.playerLocalRankingData == null)
            {
                this.playerLocalRankingData = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Ranking][FRIEND_RANKINGS.ToString()];
            }
        }
        else if (this.phase == LEAGUE_RANKINGS)
        {
            // League data is overwritten on every refresh, unlike the other caches.
            this.leagueRankingData = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Ranking][LEAGUE_RANKINGS.ToString()];
        }

        // Clearing the flag before updateUI lets the show methods build their lists.
        this.didRequestPlayerRanking = false;
        this.updateUI();
	}

	/// <summary>
	/// Tries a direct FindChild first, which may be a slash-separated path, then searches each
	/// child depth-first in order. Depth 0 stops the descent, and a negative depth such as -1 never
	/// reaches 0, so the whole subtree is searched.
	/// </summary>
	private static Transform FindChildDeep(Transform transform, string name, int depth)
	{
		Transform result = null;
		result = transform.FindChild(name);
		
		if (result != null || depth == 0)
		{
			return result;
		}
		
		for (var i=0; i<transform.childCount; ++i)
		{
			result = OldUIRankingSystem.FindChildDeep(transform.GetChild(i), name, depth - 1);
			if (result != null)
			{
				return result;
			}
		}
		
		return result;
	}
}
