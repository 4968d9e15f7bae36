/*
 * Sets up the home scene. It applies the saved music and sound volumes, plays the scene music,
 * shows a localised greeting, and spawns the selected player skin at a spawn point, with the
 * camera following it. When another skin is selected, the current player object is replaced in
 * place.
 */
using UnityEngine;

public class HomeManager : MonoBehaviour
{
    /* Level */
    public string greetingTextKey = "text_greeting";

    /* Level */
    public Transform spawnPoint;

    /* Music */
    public AudioSource music;

    /* Player */
    private int enemies;
    private GameObject currentPlayer = null;

    /* Controll */
    private bool horizontalDown = true;
    private bool verticalDown = true;

    void Awake()
    {
        Messenger.RegisterAll(this);
        Application.targetFrameRate = 60;
    }

    void Start()
    {
        // The saved volumes are applied before the music is registered, so that it starts at the
        // player's setting.
        ISSingleton<SoundManager>.Instance.globalMusicVolume = GameManager.Data.settings.music;
        ISSingleton<SoundManager>.Instance.globalSoundsVolume = GameManager.Data.settings.sound;
        ISSingleton<SoundManager>.Instance.RegisterAudio(music, AudioType.Music);
        SceneSingleton<CameraFollow>.sceneInstance.SetPosition(this.spawnPoint.position);
        SceneSingleton<Toast>.sceneInstance.Show(ISSingleton<LocalizationService>.Instance.GetTextByKey(greetingTextKey));
        OnPlayerRespawned();
    }

    [Messenger.Handler(Events.OnPlayerRespawned, false)]
    void OnPlayerRespawned()
    {
        currentPlayer = Instantiate(ISSingleton<GameManager>.Instance.FindSkinViewDataById(GameManager.Data.main.skinId).prefab);
        currentPlayer.transform.position = this.spawnPoint.position;
        SceneSingleton<CameraFollow>.sceneInstance.SetTarget(currentPlayer.transform);
    }

    /// <summary>
    /// The new skin takes over the old one's position and rotation. The old object is destroyed
    /// only after the new one is created, so the camera always has a target.
    /// </summary>
    [Messenger.Handler(Events.OnPlayerSkinSelected, false)]
    public void OnPlayerSkinSelected()
    {
        GameObject player = Instantiate(ISSingleton<GameManager>.Instance.FindSkinViewDataById(GameManager.Data.main.skinId).prefab);
        player.transform.position = currentPlayer.transform.position;
        player.transform.eulerAngles = currentPlayer.transform.eulerAngles;
        Destroy(currentPlayer);
        currentPlayer = player;
        SceneSingleton<CameraFollow>.sceneInstance.SetTarget(currentPlayer.transform);
    }
}
