// The host's part, as Unity and the level do it: builds the scene's objects, calls the view, runs frames and clicks
// what a player would, then prints what the game-over screen shows.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameOverScene
{
    /// <summary>
    /// Play throws when the counter reaches this while frames are still pending, so ActAsPlayer
    /// runs at most 2999 times.
    /// </summary>
    const int MaxFrames = 3000;
    /// <summary>
    /// Only public instance fields declared on GameOverView itself. The constructor fills them, and
    /// Report prints them in the order GetFields returns.
    /// </summary>
    static readonly FieldInfo[] s_viewFields = typeof(GameOverView).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
    public GameOverView View;
    public Player Player;
    /// <summary>
    /// Positional arguments: word 0 picks the mode, and Number parses the others by index.
    /// </summary>
    readonly List<string> m_words = new List<string>();
    readonly Dictionary<string, string> m_options = new Dictionary<string, string>();
    readonly bool m_daily;
    readonly TutoCanvas m_tuto;
    readonly Button m_lootboxClose;
    /// <summary>
    /// Counts frames with a tip on screen. Only the 30th presses, since the counter keeps rising
    /// past it.
    /// </summary>
    int m_tipFrames;

    public GameOverScene(string[] args)
    {
        for ( int i = 0; i < args.Length; i++ )
        {
            if ( args[i].StartsWith("--") )
            {
                // The next argument is always taken as the value, even one with dashes: "--a --b"
                // sets a to "--b".
                m_options[args[i].Substring(2)] = args[++i];
            }
            else
            {
                m_words.Add(args[i]);
            }
        }
        // Any first word other than "daily" runs the endless mode.
        m_daily = m_words[0] == "daily";

        StandIn.Reset();
        // The save is cleared and seeded before the scene and view read it, with bots defaulting
        // to 2 and best run and story to 0.
        ObscuredPrefs.DeleteAll();
        ObscuredPrefs.SetInt("BotCount", Option("bots", 2));
        ObscuredPrefs.SetFloat("BestRun", Option("best", 0));
        ObscuredPrefs.SetInt("StoryProgression", Option("story", 0));
        SceneManager.LoadScene(m_options.GetValueOrDefault("scene", "Endless"));
        LocalSaveData.instance.GameMode = m_daily ? LevelState.DailyChallenge : LevelState.Endless;

        // AudioControler and LoadingScene set their static instance in Awake, which runs at once
        // because these objects are active.
        new GameObject("AdManager").AddComponent<AdManager>();
        new GameObject("SocialManager").AddComponent<SocialManager>();
        new GameObject("AudioControler").AddComponent<AudioControler>();
        new GameObject("LoadingScene").AddComponent<LoadingScene>();
        m_tuto = new GameObject("TutoCanvas") { tag = "TutoCanvas" }.AddComponent<TutoCanvas>();
        m_tuto.Tips = Add<Text>("Tips");
        Player = Add<Player>("Bot");
        Player.RunInformation.Lootboxes = Option("lootboxes", 0);
        // Gold comes from word 2 in daily mode and word 3 in endless, where word 3 is also the
        // third number Play passes.
        Player.Charac.CurrentGold = Number(m_daily ? 2 : 3);
        Player.DailyCollectibleCount = m_daily ? Number(3) : 0;

        GameObject root = new GameObject("GameOverView");
        // Unity delays Awake and OnEnable of components added while the object is inactive, so
        // they wait until every field below is filled.
        root.SetActive(false);
        root.AddComponent<CanvasGroup>();
        View = root.AddComponent<GameOverView>();
        // Each field except the star list gets its own object. A GameObject field takes the object
        // itself, and any other field takes a component of its type added to it.
        foreach ( FieldInfo field in s_viewFields.Where(f => f.FieldType != typeof(List<GameObject>)) )
        {
            GameObject part = new GameObject(field.Name);
            field.SetValue(View, field.FieldType == typeof(GameObject) ? part : (object)part.AddComponent(field.FieldType));
        }
        View.Stars = Enumerable.Range(1, 3).Select(i => Add<Image>("Star" + i).gameObject).ToList();
        View.ShopButton.transform.parent = new GameObject("ShopRoot").transform;
        View.DeathRoot.AddComponent<CanvasGroup>();
        View.DeathRoot_Daily.AddComponent<CanvasGroup>();
        // 300 is the full width, and Report prints the final width against it.
        View.ProgressGauge.sizeDelta = new Vector2(300, 40);
        View.multiplierFeedback.gameObject.SetActive(false);
        View.Card.Back = new GameObject("CardBack");
        View.Card.transform.parent = View.CardRoot.transform;
        // One skin per day, 31 in all, so CalendarController.GetUnlockedSkin finds one for any day
        // of the month.
        View.Calendar.Skins = Enumerable.Range(1, 31).Select(day => new Skin
        {
            ProductName = "SKIN_DAY_" + day,
            IdlePSprite = new[] { new Sprite { name = "SkinDay" + day } }
        }).ToList();

        View.LootPanelPrefab.BoxCount = Add<Text>("BoxCount");
        // The lootbox and challenge panels start hidden, and ActAsPlayer acts once they become
        // active.
        View.LootPanelPrefab.gameObject.SetActive(false);
        View.Challenge.ChallengeRoot = Add<ChallengeList>("ChallengeList");
        View.Challenge.ChallengeRoot.Cards = Enumerable.Range(1, 4).Select(i => Add<Text>("ChallengeCard" + i)).ToList();
        View.Challenge.CloseBtn = new GameObject("ChallengeClose");
        View.Challenge.gameObject.SetActive(false);

        OnClick(View.RestartBtn, View.Restart);
        OnClick(View.RestartBtn_daily, View.Restart);
        OnClick(View.AdButton, View.Continue);
        OnClick(View.AdButton_daily, View.Continue);
        View.ShopButton.gameObject.AddComponent<Button>();
        OnClick(View.Card.gameObject, View.OnCloseCard);
        OnClick(View.Challenge.CloseBtn, () => View.Challenge.Close());
        m_lootboxClose = Add<Button>("LootboxClose");
        // The panel is looked up at click time, so this closes whichever LootboxPanel is active
        // then.
        m_lootboxClose.onClick.AddListener(() => Object.FindObjectOfType<LootboxPanel>().Close());

        // Activation lets Unity run the view's delayed Awake and OnEnable before Initialise.
        root.SetActive(true);
        View.Initialise(Player);
    }

    // The bot dies: the level calls the game over, then frames run until it ends. Returns how many it took.
    public int Play()
    {
        View.gameObject.SetActive(true);
        // The bot is hidden as dead. Player.OnContinue shows it again, which Report prints as
        // continuing.
        Player.gameObject.SetActive(false);
        LevelControler level = Add<LevelControler>("Level");
        // The reason is word 6 in daily mode and word 4 in endless, and ElementAtOrDefault gives
        // null when it is absent.
        string reason = m_words.ElementAtOrDefault(m_daily ? 6 : 4);
        if ( m_daily )
        {
            // Daily layout: words 1, 2 and 4 are numbers, word 5 is "win" or not, and word 6 is
            // the reason.
            View.PlayGameOverAnimation_Daily(level, Number(1), Number(2), reason, Player, Number(4), m_words[5] == "win");
        }
        else
        {
            // Endless layout: words 1, 2 and 3 are numbers. For example, "endless 1200 5 40 fell"
            // passes 1200, 5, 40 and "fell".
            View.PlayGameOverAnimation(level, Number(1), Number(2), Number(3), reason, Player);
        }

        int frames = 1;
        // Frame 1 is the call above. Each further pass runs while StandIn.Step() returns more than
        // zero, then lets the bot act.
        for ( ; StandIn.Step() > 0; frames++ )
        {
            if ( frames == MaxFrames )
            {
                throw new System.TimeoutException("the game over still waits after " + MaxFrames + " frames");
            }
            ActAsPlayer(frames);
        }
        Report(frames);
        return frames;
    }

    void ActAsPlayer(int frame)
    {
        // The default -1 never matches, since frames start at 1.
        if ( frame == Option("tap", -1) )
        {
            Input.Press();
        }
        // Short-circuiting makes the counter rise only while the tip is shown with text.
        if ( m_tuto.gameObject.activeSelf && m_tuto.Tips.text != "" && ++m_tipFrames == 30 )
        {
            Print("TutoCanvas", m_tuto.Tips.text);
            Input.Press();
        }
        ChallengeViewPanel challenge = View.Challenge;
        // Waits for the close button, which OnChallengeCollect shows, before reading the cards and
        // closing.
        if ( challenge.gameObject.activeSelf && challenge.CloseBtn.activeSelf )
        {
            Print("Challenge", string.Join(" | ", challenge.ChallengeRoot.Cards.Select(card => card.text)));
            challenge.CloseBtn.GetComponent<Button>().Click();
        }
        // FindObjectOfType finds only active objects, so this runs only while a lootbox panel is
        // open.
        LootboxPanel lootbox = Object.FindObjectOfType<LootboxPanel>();
        if ( lootbox != null )
        {
            Print("Lootbox", lootbox.BoxCount.text);
            m_lootboxClose.Click();
        }
        // The card counts as face up once Reveal has hidden its back.
        if ( View.Card != null && View.CardRoot.activeSelf && !View.Card.Back.activeSelf )
        {
            Print("SkinCard", View.CardTitle.text + ", " + View.SkinVisual.sprite.name);
            View.Card.GetComponent<Button>().Click();
        }
    }

    void Report(int frames)
    {
        foreach ( FieldInfo field in s_viewFields )
        {
            object value = field.GetValue(View);
            GameObject part = value as GameObject ?? (value as Component)?.gameObject;
            Button button = part?.GetComponent<Button>();
            // Text fields print their content and button parts their state. Other fields are
            // skipped here.
            if ( value is Text )
            {
                Print(field.Name, ((Text)value).text);
            }
            else if ( button != null )
            {
                // A button part reads as hidden when it or a parent is inactive. Otherwise its
                // interactable flag decides.
                Print(field.Name, !part.activeInHierarchy ? "hidden" : button.interactable ? "shown, clickable" : "shown, held back");
            }
        }
        Print("BestRun", (View.BestRun.activeSelf ? "shown" : "hidden") + (View.FXBestDistance.isPlaying ? ", particles played" : ""));
        Print("Stars", View.Stars.Count(star => star.activeSelf).ToString());
        Print("ProgressGauge", View.ProgressGauge.sizeDelta.x + " of 300");
        Print("Frames", frames.ToString());

        string click = m_options.GetValueOrDefault("click");
        if ( click != null )
        {
            // "restart" picks the restart button for the mode, and any other value picks the ad
            // button.
            GameObject clicked = click == "restart" ? (m_daily ? View.RestartBtn_daily : View.RestartBtn) : (m_daily ? View.AdButton_daily : View.AdButton);
            clicked.GetComponent<Button>().Click();
            Print("Scene", SceneManager.GetSceneAt(0).name);
            Print("View", View.gameObject.activeSelf ? "shown" : "hidden");
            Print("Bot", Player.gameObject.activeSelf ? "continuing" : "stopped");
        }
    }

    int Number(int index)
    {
        // int.Parse throws on a word that isn't a number.
        return int.Parse(m_words[index]);
    }

    int Option(string name, int fallback)
    {
        // A given option must parse as an int, and an absent one gives the fallback.
        return m_options.ContainsKey(name) ? int.Parse(m_options[name]) : fallback;
    }

    static T Add<T>(string name) where T : Component
    {
        return new GameObject(name).AddComponent<T>();
    }

    static void OnClick(GameObject target, System.Action handler)
    {
        target.AddComponent<Button>().onClick.AddListener(handler);
    }

    static void Print(string name, string value)
    {
        System.Console.WriteLine(name + ": " + value);
    }
}

public static class Program
{
    public static void Main(string[] args)
    {
        if ( args.Length == 0 )
        {
            System.Console.WriteLine("usage: see README.md");
            return;
        }
        new GameOverScene(args).Play();
    }
}
