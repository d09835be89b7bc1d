// The host's part of the game's scene: builds the objects that the loaded scene holds (inactive until their
// serialized fields are set), runs the frames, delivers a user's input and prints what came back.
using System;
using System.IO;
using System.Linq;
using CriWare;
using Cysharp.Threading.Tasks;
using Febucci.TextAnimatorForUnity;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ZalroFen;

// The Sheets API stand-in serves the masters' spreadsheet; the game reads its id and key from PlayerPrefs.
using var sheets = new SheetsApiServer(Path.Combine(AppContext.BaseDirectory, "Sheets"), "example-api-key");
// The key matches the one given to the server, which answers any other key with an HTTP 400 error
// instead of the sheet.
PlayerPrefs.SetString("ItemMasters_SheetId", "example-sheet");
PlayerPrefs.SetString("ItemMasters_Api", "example-api-key");

// The scene.
var scene = new GameObject("Scene");
// Everything below is built under this inactive root, and switching the root on further down
// starts all of its components together.
scene.SetActive(false);
// Its Start loads the saved settings and then the progress, and then calls Init on every
// IInitializable under the root, inactive ones included.
scene.AddComponent<GameInitializer>();

var cri = Add("CRI", scene, typeof(CriWareInitializer), typeof(CriAtom));
// These are set before activation because CriAtom's Awake copies them into the loaded list that
// GetCueSheet searches.
cri.GetComponent<CriAtom>().cueSheets = new[] { new CriAtomCueSheet { name = "BGM" }, new CriAtomCueSheet { name = "SE" } };
// Tension is registered with id 0, the key under which its value is read back from
// gameVariableValues further down.
CriAtomEx.gameVariables.Add(new CriAtomEx.GameVariableInfo { name = "Tension", id = 0 });
Add("SoundManager", scene, typeof(SoundManager));

var masterManager = Add("MasterManager", scene, typeof(MasterManager)).GetComponent<MasterManager>();
// The Addressables load finishes a frame later, so Await runs frames until then, and MasterManager
// gets its masters before it wakes.
Serializer.Set(masterManager, "itemMasters", Await(new AddressablesMasterLoader<ItemMasters>().LoadAsync()));
Serializer.Set(masterManager, "achievementMasters", ScriptableObject.CreateInstance<AchievementMasters>());

var button = Add("Button", scene, typeof(Selectable), typeof(ButtonSe));
var slider = Add("VolumeSlider", scene, typeof(Slider), typeof(SoundVolumeSlider));
Serializer.Set(slider.GetComponent<SoundVolumeSlider>(), "m_soundVolumeSlider", slider.GetComponent<Slider>());

var dropdownSample = Add("DropdownSample", scene, typeof(DropdownSample));
var dropdownText = Add("Text", dropdownSample, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
var dropdown = Add("Dropdown", dropdownSample, typeof(TMP_Dropdown)).GetComponent<TMP_Dropdown>();
var dropdownWithPlaceholder = Add("DropdownWithPlaceholder", dropdownSample, typeof(TMP_Dropdown)).GetComponent<TMP_Dropdown>();
Serializer.Set(dropdownSample.GetComponent<DropdownSample>(), "text", dropdownText);
Serializer.Set(dropdownSample.GetComponent<DropdownSample>(), "dropdownWithoutPlaceholder", dropdown);
Serializer.Set(dropdownSample.GetComponent<DropdownSample>(), "dropdownWithPlaceholder", dropdownWithPlaceholder);

var speaker = Add("MessageSpeaker", scene, typeof(MessageSpeaker));
var window = Add("Window", speaker, typeof(RectTransform));
var messageText = Add("Text", window, typeof(TextMeshProUGUI), typeof(TypewriterComponent), typeof(TypewriterMessageSE)).GetComponent<TMP_Text>();
Serializer.Set(speaker.GetComponent<MessageSpeaker>(), "windowRoot", window);

scene.SetActive(true);
// Frames run until SoundManager is ready, and until then TypewriterMessageSE plays nothing.
EngineLoop.RunUntil(() => SoundManager.IsInitialized);
Console.WriteLine($"== Started: language {DataManager.SystemData.m_language}, screen {Screen.width}x{Screen.height} full screen {Screen.fullScreen}, level {DataManager.PlayData.level}, volume slider {slider.GetComponent<Slider>().value}");

SoundManager.PlayBgm(SoundManager.BGM.Stage);
// Frames run until a play is recorded, however many frames the music takes to start.
EngineLoop.RunUntil(() => CriAtomSource.played.Count > 0);
Report("Music");

button.GetComponent<IPointerEnterHandler>().OnPointerEnter(new PointerEventData());
Report("Pointer enters the button");
EngineLoop.RunFrame();
button.GetComponent<IPointerClickHandler>().OnPointerClick(new PointerEventData());
Report("Click on the button");

// Slider.value here is a plain field that raises no change event, so the handler is called by hand
// after it is set.
slider.GetComponent<Slider>().value = 0.4f;
slider.GetComponent<SoundVolumeSlider>().OnChangedSoundVolume();
Console.WriteLine($"== Volume slider moved to 0.4: BGM category {CriAtom.categoryVolumes["BGM"]}, SE category {CriAtom.categoryVolumes["SE"]}");

SoundManager.ChangeGameVariable("Tension", 0.7f);
Console.WriteLine($"== Game variable Tension: {CriAtomEx.gameVariableValues[0]}");

dropdown.value = 1;
dropdownWithPlaceholder.value = 2;
dropdownSample.GetComponent<DropdownSample>().OnButtonClick();
// Newlines are replaced so that the printed text stays on one line.
Console.WriteLine($"== Dropdown sample's button: {dropdownText.text.Replace("\n", " ")}");

MessageSpeaker.Instance.SetVoice(TypewriterSeVoiceProfile.VoiceActor.Player);
MessageSpeaker.Instance.Speak("Welcome!");
// Typing shows one character a frame and the window's Y scale is tweened, so frames run until both
// the full text and a scale of 1 are reached.
EngineLoop.RunUntil(() => messageText.text == "Welcome!" && window.transform.localScale.y == 1);
Report($"Message window (scale {window.transform.localScale.y:0.##}) types \"{messageText.text}\"");

var items = MasterManager.Instance.ItemMasters;
Console.WriteLine($"== Masters from Addressables: {items.Datas.Count} items; flags: {string.Join(", ", items.GetItemsByCategory(ItemMasters.ItemMaster.Category.Flag).Select(i => i.m_name))}; map 2: {items.GetItemBySubID(ItemMasters.ItemMaster.Category.Map, 2).m_name}; ID 1: {items.GetByID<ItemMasters.ItemMaster>(1).m_name}");
// The request to the Sheets API host goes to SHEETS_API_URL, which the server created at the top
// points at itself; the sheet id and key come from the PlayerPrefs set there.
var sheetItems = Await(new ItemMastersSheetsLoader().LoadAsync());
Console.WriteLine($"== Masters from the Google Sheet: {string.Join("; ", sheetItems.Datas.Select(i => $"{i.ID} {i.m_name} ({i.m_category} {i.m_subID}, sprite {i.m_sprite?.name ?? "none"})"))}");

UnityEngine.Object.Destroy(scene);

// The new object is parented before its components are added, so under the inactive root they do
// not wake yet.
GameObject Add(string name, GameObject parent, params Type[] components)
{
    var go = new GameObject(name);
    go.transform.SetParent(parent.transform);
    foreach (var type in components) go.AddComponent(type);
    return go;
}

// Runs frames until the task completes and then returns its result; GetResult rethrows the
// exception of a failed load.
T Await<T>(UniTask<T> task)
{
    EngineLoop.RunUntil(() => task.GetAwaiter().IsCompleted);
    return task.GetAwaiter().GetResult();
}

// Prints the plays recorded since the previous report, then clears them so the next report starts
// empty.
void Report(string what)
{
    Console.WriteLine($"== {what}: played {string.Join(", ", CriAtomSource.played)}");
    CriAtomSource.played.Clear();
}
