/*
 * Holds a galaxy-map star's data and drives its floating UIGalaxyDisplay, which is created in
 * Awake and destroyed with this component. The type string decides how the name is shown, both in
 * Start and in the starName setter. Titan and noise stars check their escape time every frame.
 * Once it has passed, they set the sibling GalaxyConstellationStar to EMPTY, or to IDLE with lines
 * faded in if the area is scanned, and remove this component. Before then they show a countdown
 * label.
 */
using UnityEngine;

public class GalaxyStar : MonoBehaviour
{
	public int areaIndex;
    public int starIndex;

    private UIGalaxyDisplay display;

    private string _starName = string.Empty;
    public string _id = string.Empty;
    public string type = string.Empty;
    public string occupied = string.Empty;
    public bool isUnlocked = true;
    public string localizeKey = string.Empty;
    public bool hasScoutData;
    public bool isAreaUnlocked;
    public bool isAreaScaned;
    /// <summary>
    /// With the MinValue default, an unset escape already counts as past, so a titan or noise star
    /// without one resets on its first Update.
    /// </summary>
    public System.DateTime escape = System.DateTime.MinValue;

    public int _level;
    public int resource1;
    public int resource2;
    public int resource3;
    public int trophies;
    public int diamonds;

    [Header("TitanAssault")]
    public int titanType;
    public bool isCurrentTA;

    void Awake()
    {
        // Awake always adds a Timable and creates the display, so both exist before any property
        // setter runs.
        this.gameObject.AddComponent<Timable>();
        this.display = UIGalaxyDisplay.create();
        this.displayable = false;
    }

    void Start ()
	{
        // Fields such as type, titanType and localizeKey need to be set before Start, because this
        // block reads them once to name the display. galaxyDiamonds stars get an empty name and no
        // level.
        if (this.type == "galaxyDiamonds") {
            this.display.setName(string.Empty);
        }
        else {
            if (this.type == "player") {
                this.display.setName(this.starName);
            }
            else if (this.type == "titan") {
                this.display.setName(TAOperationData.getTitanName(this.titanType, this.localizeKey));
            }
            else if (this.type == "noise") {
                this.display.setName(this.starName);
            }
            else {
                this.display.setName(Localizable.parse(this.starName));
            }
            this.display.setLevel(this.level);
        }
        this.display.setTrackTarget(this.transform);

        // occupied holds a time string. A star occupied until a future time is given a Timable if
        // it lacks one.
        if (this.occupied != string.Empty && TimeSystem.timeInPast(this.occupied) == false) {
			if(this.gameObject.GetComponent<Timable>()==null)this.gameObject.AddComponent<Timable>();
		}
        this.display.visible = false;
        this.display.refreshWithStarData(this);
        // Any nonzero resource or trophy value marks the star as scouted. Nothing here clears the
        // flag again.
        if (this.resource1 != 0 || this.resource2 != 0 || this.resource3 != 0 || this.trophies != 0) {
            this.hasScoutData = true;
        }
    }

    void OnDestroy () {
        if (this.display != null) {
            Destroy(this.display.gameObject);
        }
    }

    void Update()
    {
        // An engaged titan (isCurrentTA) shows the engaged label and skips the escape check
        // entirely.
        if (this.type == "titan") {
            if (this.isCurrentTA == false) {
                if (this.escape <= TimeSystem.UtcNow) {
                    GalaxyConstellationStar connection = this.GetComponent<GalaxyConstellationStar>();
                    if (this.isAreaScaned == false) {
                        connection.setPlanetGameObject(GalaxyConstellationStar.PlanetType.EMPTY);
                    }
                    else {
                        connection.setPlanetGameObject(GalaxyConstellationStar.PlanetType.IDLE);
                        if (connection.isVisibleConnection == false) {
                            connection.setConnectionFadeIn();
                        }
                    }
                    // Only this component is removed. The GameObject and its
                    // GalaxyConstellationStar remain, and OnDestroy removes the display.
                    Destroy(this);
                }
                else {
                    // The span is negative while escape lies ahead, and TotalDays >= -365 keeps
                    // the label for escapes under a year away. For example, two hours ahead gives
                    // about -0.083 days, so the label is shown.
                    System.TimeSpan escapeRemainTime = TimeSystem.UtcNow - this.escape;
                    if (escapeRemainTime.TotalDays >= -365.0f)
                    {
                        string escapeTimeString = TimeSystem.timeSpanToTime(TimeSystem.UtcNow - this.escape, false);
                        string messageString = Localizable.parse("MSG_UNTIL_FLEE").Replace("<time>", escapeTimeString);
                        this.display.setTaLabel(messageString);
                    }
                    else
                    {
                        this.display.setTaLabel(string.Empty);
                    }
                }
            }
            else {
                this.display.setTaLabel(Localizable.parse("MSG_ENGAGED"));
            }
        }

        if (this.type == "noise")
        {
            if (this.escape <= TimeSystem.UtcNow)
            {
                GalaxyConstellationStar connection = this.GetComponent<GalaxyConstellationStar>();
                if (this.isAreaScaned == false)
                {
                    connection.setPlanetGameObject(GalaxyConstellationStar.PlanetType.EMPTY);
                }
                else
                {
                    connection.setPlanetGameObject(GalaxyConstellationStar.PlanetType.IDLE);
                    if (connection.isVisibleConnection == false)
                    {
                        connection.setConnectionFadeIn();
                    }
                }

                // A noise star also deselects itself if selected, so the selection does not point
                // at a removed component.
                GalaxySystem GS = SceneSystem.WORLD.GetComponent<GalaxySystem>();
                if(GS.selectedStar == this)
                {
                    GS.deselectStar();
                }

                Destroy(this);
            }
            else
            {
                System.TimeSpan escapeRemainTime = TimeSystem.UtcNow - this.escape;
                if (escapeRemainTime.TotalDays >= -365.0f)
                {
                    string escapeTimeString = TimeSystem.timeSpanToTime(TimeSystem.UtcNow - this.escape, false);
                    string messageString = Localizable.parse("MSG_UNTIL_FLEE").Replace("<time>", escapeTimeString);
                    this.display.setTaLabel(messageString);
                }
                else
                {
                    this.display.setTaLabel(string.Empty);
                }
            }
        }
    }

    public void refresh()
    {
        this.display.refreshWithStarData(this);
    }

    public Transform displayTransfrom {
        get { return this.display.transform; }
    }

    public GameObject displayObject {
        get { return this.display.gameObject; }
    }

    public bool displayable {
        get {
            return this.display.visible;
        }
        set {
            this.display.visible = value;
        }
    }

    /// <summary>
    /// The setter applies the same type-to-name mapping as Start, so later renames stay consistent.
    /// Titan names come from titanType and localizeKey, not from the new value.
    /// </summary>
    public string starName {
        get {
            return this._starName;
        }
        set {
            if (this._starName != value) {
                this._starName = value;
                if (this.type == "player" || this.type == "noise") {
                    this.display.setName(this.starName);
                }
                else if (this.type == "galaxyDiamonds") {
                    this.display.setName(string.Empty);
                }
                else if (this.type == "titan") {
                    this.display.setName(TAOperationData.getTitanName(this.titanType, this.localizeKey));
                }
                else {
                    this.display.setName(Localizable.parse(this.starName));
                }
            }
        }
    }

    public int level {
        get {
            return this._level;
        }
        set {
            if (this._level != value) {
                this._level = value;
                this.display.setLevel(this.level);
            }
        }
    }


    /// <summary>
    /// True only for "event1" stars whose area is not yet scanned.
    /// </summary>
    public bool isAttention {
		get {
            return this.type == "event1" && this.isAreaScaned == false;
        }
    }

    /// <summary>
    /// Boss, event1 and noise stars can be scanned only once their area is scanned. All other types
    /// return true.
    /// </summary>
    public bool isCanScan {
        get {
			if (this.type == "boss" || this.type == "event1" || this.type == "noise")
            {
				return isAreaScaned;
			}
            return true;
        }
    }

    /// <summary>
    /// True for "player" stars and for "npc" stars whose name starts with "pvp".
    /// </summary>
    public bool isPlayer {
        get {
            if (this.type == "player") {
                return true;
            }
            if (this.starName.StartsWith("pvp") && this.type == "npc") {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// True only for player stars once findNewInterval seconds have passed since occupied. For
    /// example, with an interval of 3600 and an occupied time T, it becomes true after T plus one
    /// hour.
    /// </summary>
    public bool isCanFindNew
    {
        get
        {
            if(this.type != "player")
            {
                return false;
            }

            System.DateTime lastOccupied = TimeSystem.parseDateTime(this.occupied);
            int resetInterval = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Settings]["settings"]["galaxyMapSettings"]["findNewInterval"].AsInt;
            lastOccupied = lastOccupied.AddSeconds(resetInterval);

            return TimeSystem.timeInPast(lastOccupied);
        }
    }
}
