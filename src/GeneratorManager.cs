/*
 * Runs one generated level: it reads the level number and complexity handed over from the previous
 * scene, spawns the player's chosen skin at the entrance, and counts coins, deaths, enemy kills
 * and elapsed time through message handlers. After a death, Update waits for a fresh movement or
 * button input before spawning again. When the level ends, the totals are handed to the PostLevel
 * scene and the coins are saved.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GeneratorManager : MonoBehaviour
{
    /* Level */
    public GameObject entrance;
    public GameObject exit;

    /* Music */
    public AudioSource music;

    /* Presets */
    public GeneratorPresets generatorPresets;

    /* Player */
    private bool dead = false;
    /// <summary>
    /// Becomes true 0.5 seconds after a death, through AllowRespawn, and gates all input handling
    /// in Update.
    /// </summary>
    private bool canRespawn = false;
    private GameObject currentPlayer = null;

    /* Stats */
    public int levelNumber = -1;
    public int complexity = -1;
    private int coins = 0;
    private int deaths = 0;
    private System.DateTime startTime;
    private int enemies = 0;

    /* Controll */
    private bool horizontalDown = true;
    private bool verticalDown = true;

    /// <summary>
    /// Handlers must be registered before any event arrives. Each value falls back to its current
    /// field value (-1) when no package was sent, and the presets are initialised with the
    /// complexity.
    /// </summary>
    private void Awake()
    {
        Messenger.RegisterAll(this);

        levelNumber = Mail.GetPackage<int>("LevelNumber", levelNumber);
        complexity = Mail.GetPackage<int>("Complexity", complexity);
        generatorPresets.Init(complexity);

    }

    private void Start()
    {
        // OnPlayerRespawned below adds one death for every spawn, including the first one, so
        // starting at -1 leaves the count at 0 after the first spawn.
        deaths--;
        ISSingleton<SoundManager>.Instance.RegisterAudio(music, AudioType.Music);
        SceneSingleton<Toast>.sceneInstance.Show(ISSingleton<LocalizationService>.Instance.GetTextByKey("text_level") + " " + levelNumber);

        // Tagged scene objects take precedence over the inspector references, which are kept only
        // when no tagged object is found.
        GameObject entranceFound = GameObject.FindGameObjectWithTag("Respawn");
        if (entranceFound != null)
        {
            entrance = entranceFound;
        }

        GameObject exitFound = GameObject.FindGameObjectWithTag("Finish");
        if (exitFound != null)
        {
            exit = exitFound;
        }

        SceneSingleton<CameraFollow>.sceneInstance.SetPosition(entrance.transform.position);
        OnPlayerRespawned();

        // The timer starts after the first spawn, and OnLevelEnded measures the level time from
        // this value.
        this.startTime = System.DateTime.Now;
    }

    private void Update()
    {
        if (!canRespawn) return;

        // Returns right after a respawn, because that respawn sets canRespawn to false and no
        // other input in the same frame should spawn a second player.
        if (CnControls.CnInputManager.GetAxisRaw("Horizontal") != 0)
        {
            if (!horizontalDown)
            {
                horizontalDown = true;
                OnPlayerRespawned();
                return;
            }
        }
        else
        {
            horizontalDown = false;
        }

        if (CnControls.CnInputManager.GetAxisRaw("Vertical") != 0)
        {
            if (!verticalDown)
            {
                verticalDown = true;
                OnPlayerRespawned();
                return;
            }
        }
        else
        {
            verticalDown = false;
        }

        if (CnControls.CnInputManager.GetButtonDown("Jump"))
        {
            OnPlayerRespawned();
            return;
        }

        if (CnControls.CnInputManager.GetButtonDown("Hands"))
        {
            OnPlayerRespawned();
            return;
        }
    }

    private void AllowRespawn()
    {
        this.canRespawn = true;
    }

    [Messenger.Handler(Events.OnPlayerDied, false)]
    void OnPlayerDied()
    {
        dead = true;
        this.Invoke("AllowRespawn", 0.5f);
    }

    [Messenger.Handler(Events.OnPlayerRespawned, false)]
    void OnPlayerRespawned()
    {
        this.deaths++;
        this.dead = false;
        this.canRespawn = false;

        // Each spawn creates a new instance of the prefab for the selected skin at the entrance
        // and makes the camera follow it.
        currentPlayer = Instantiate(ISSingleton<GameManager>.Instance.FindSkinViewDataById(GameManager.Data.main.skinId).prefab);
        currentPlayer.transform.position = entrance.transform.position;
        SceneSingleton<CameraFollow>.sceneInstance.SetTarget(currentPlayer.transform);
    }

    [Messenger.Handler(Events.OnLevelEnded, false)]
    void OnLevelEnded()
    {
        MyAnalytics.CustomEvent("Generator/LevelCompleted");
        Mail.AddPackage("PostLevel", "Coins", this.coins);
        Mail.AddPackage("PostLevel", "Deaths", this.deaths);
        // The time is the TimeSpan between the start in Start and now.
        Mail.AddPackage("PostLevel", "Time", System.DateTime.Now - this.startTime);
        Mail.AddPackage("PostLevel", "Enemies", this.enemies);
        GameManager.Data.AddCoins(this.coins);
        ISSingleton<GameManager>.Instance.Save();
        Mail.AddPackage("PostLevel", "End", false);
        Mail.AddPackage("PostLevel", "Generator", true);
        // The next level number is sent on, so the following generated level is one higher.
        Mail.AddPackage("PostLevel", "LevelNumber", levelNumber + 1);
        SceneManager.LoadScene("PostLevel");
    }

    [Messenger.Handler(Events.OnCoinCollected, false)]
    void OnCoinCollected()
    {
        this.coins++;
        // Announces the change so that UI listeners can redraw the coin count.
        Messenger.Invoke(Events.OnUIUpdated);
    }

    [Messenger.Handler(Events.OnEnemyDied, false)]
    public void OnEnemyDied()
    {
        this.enemies++;
    }
}
