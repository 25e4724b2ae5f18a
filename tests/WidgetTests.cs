using System;
using System.IO;
using System.Reflection;
using Defective.JSON;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Widgets and helpers that only scenes wire: built as a scene builds them, driven as its events drive them.
public class WidgetTests
{
  public WidgetTests() => Engine.Reset();

  static T Add<T>(Action<T> set = null) where T : Component
  {
    Engine.BeginBuild();
    T c = new GameObject(typeof(T).Name, typeof(RectTransform)).AddComponent<T>();
    set?.Invoke(c);
    Engine.EndBuild();
    return c;
  }

  // What the stand-in keeps but Unity only draws (a graphic's tint, an animator's play time).
  static T Kept<T>(Type t, object o, string field) => (T)t.GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

  static TMP_InputField CodeField() => Add<TMP_InputField>(f => f.inputValidator = ScriptableObject.CreateInstance<FriendCodeValidator>());

  [Fact]
  public void FriendCodeTypedBecomesDashedLowerCaseCode()
  {
    var field = CodeField();
    // Spaces become dashes and capitals become lower case.
    field.ProcessTyped("Bat BALL cover-12");
    Assert.Equal("bat-ball-cover-12", field.text);
  }

  [Fact]
  public void FriendCodeRefusesWhatDoesNotFit()
  {
    var field = CodeField();
    // The "!", the digit directly after "bat" and the "z" are dropped, while the final "1" is
    // kept.
    field.ProcessTyped("ba!t1-x-y-z1");
    Assert.Equal("bat-x-y-1", field.text);
    // Of "2345-a", only the "2" is accepted.
    field.ProcessTyped("2345-a");
    Assert.Equal("bat-x-y-12", field.text);
  }

  [Fact]
  public void Img2SpriteLoadsPngAsSpriteThroughSceneInstance()
  {
    var png = new Texture2D(3, 2);
    // The last pixel is half transparent, so the comparison also checks alpha.
    png.SetPixels32(new Color32[] { new(1, 2, 3, 255), new(4, 5, 6, 255), new(7, 8, 9, 255), new(10, 11, 12, 255), new(13, 14, 15, 255), new(16, 17, 18, 128) });
    string path = Path.GetTempFileName();
    File.WriteAllBytes(path, png.EncodeToPNG());
    var loader = Add<IMG2Sprite>();
    Sprite sprite = IMG2Sprite.instance.LoadNewSprite(path);
    Assert.Same(loader, IMG2Sprite.instance);
    Assert.Equal((3f, 2f), (sprite.rect.width, sprite.rect.height));
    Assert.Equal(png.GetPixels32(), sprite.texture.GetPixels32());
    File.WriteAllText(path, "not an image");
    // Content that is not an image and a file that does not exist both give null.
    Assert.Null(loader.LoadTexture(path));
    File.Delete(path);
    Assert.Null(loader.LoadTexture(path));
  }

  [Fact]
  public void JsonHelperReadsStringAndLongOrNullWhenAbsent()
  {
    var o = new JSONObject("{\"name\":\"Corker\",\"id\":12345678901}");
    Assert.Equal(("Corker", 12345678901L), (JSONHelper.getString(o, "name"), JSONHelper.getLong(o, "id")));
    Assert.Null(JSONHelper.getString(o, "club"));
    // A missing key gives null for both the string and the long reader.
    Assert.Null(JSONHelper.getLong(o, "club"));
  }

  class EchoMenu : CricketMenu { public string Got; public override void OnAnimationEvent(string v) => Got = v; }

  [Fact]
  public void AnimationEventHandedOnThroughProxyAndHandlerToMenu()
  {
    var menuObject = new GameObject("Menu");
    // The menu's object is inactive, yet it still receives the event.
    menuObject.SetActive(false);
    var menu = menuObject.AddComponent<EchoMenu>();
    var handler = Add<AnimationHandler>(h => h.Menu = menu);
    var proxy = Add<AnimationProxy>();
    proxy.Event.AddListener(handler.AnimationEvent);
    // The message passes from the proxy's Event to the handler, which hands it to its Menu.
    Engine.SendMessage(proxy.gameObject, "OnAnimationEvent", "TO_LEFT_END");
    Assert.Equal("TO_LEFT_END", menu.Got);
  }

  [Fact]
  public void RandomizeCycleOffsetPlaysFirstEntryFromRandomPoint()
  {
    var animator = Add<Animator>();
    var offset = ScriptableObject.CreateInstance<RandomizeAnimationCycleOffset>();
    // The layer passed in is stored with a normalized time in (0, 1].
    offset.OnStateEnter(animator, default, 1);
    float t = Kept<float>(typeof(Animator), animator, "stateNormalizedTime");
    Assert.True(t > 0 && t <= 1);
    Assert.Equal(1, Kept<int>(typeof(Animator), animator, "stateLayer"));
    offset.OnStateEnter(animator, default, 1);
    // A second entry leaves the time unchanged, so only the first entry is randomized.
    Assert.Equal(t, Kept<float>(typeof(Animator), animator, "stateNormalizedTime"));
  }

  [Fact]
  public void MultiImageButtonTintsEveryChildGraphicForState()
  {
    Graphic a = null, b = null;
    var button = Add<MultiImageButton>(m =>
    {
      m.colors = new ColorBlock { normalColor = Color.green, disabledColor = Color.gray };
      a = new GameObject("A").AddComponent<Image>();
      a.transform.SetParent(m.transform);
      b = new GameObject("B").AddComponent<TMP_Text>();
      // B is a grandchild of the button, so tinting reaches every descendant graphic, not only
      // direct children.
      b.transform.SetParent(a.transform);
    });
    Color Tint(Graphic g) => Kept<Color>(typeof(Graphic), g, "tint");
    Assert.Equal((Color.green, Color.green), (Tint(a), Tint(b)));
    button.interactable = false;
    Assert.Equal((Color.gray, Color.gray), (Tint(a), Tint(b)));
  }

  static (ClubCard, string[]) Card()
  {
    // A one-element array lets the listener lambdas record the last event raised.
    string[] heard = { null };
    var card = Add<ClubCard>(c => (c.EmptySlotBackground, c.FilledSlotBackground, c.SelectedBorder, c.UnselectedBorder) = (Color.gray, Color.white, Color.red, Color.black));
    card.OnSlotAdd.AddListener(s => heard[0] = "add " + s);
    card.OnSlotSwitch.AddListener(s => heard[0] = "switch " + s);
    card.OnSlotDelete.AddListener(s => heard[0] = "delete " + s);
    return (card, heard);
  }

  static object Seen(ClubCard c, string[] heard) => (c.Slot.text, c.ClubName.text, c.DeleteButton.activeSelf, c.Background.color, c.Border.color, heard[0]);

  [Fact]
  public void ClubCardShowsSlotAndRaisesAddSwitchDelete()
  {
    var (card, heard) = Card();
    card.SetClub(0, null, false);
    card.OnClick();
    // Slot index 0 shows as "1". An empty slot shows placeholder text, a gray background and no
    // delete button, and a click raises add.
    Assert.Equal(("1", "-- Empty Slot --", false, Color.gray, Color.black, "add 0"), Seen(card, heard));
    card.SetClub(2, new Club { Name = "Ducks" }, false);
    card.OnClick();
    // A filled slot shows the club name and its delete button, and a click raises switch.
    Assert.Equal(("3", "Ducks", true, Color.white, Color.black, "switch 2"), Seen(card, heard));
    card.OnDeleteButton();
    Assert.Equal("delete 2", heard[0]);
  }

  [Fact]
  public void ClubCardSelectedSlotHidesDeleteAndIgnoresClick()
  {
    var (card, heard) = Card();
    card.SetClub(1, new Club { Name = "Ducks" }, true);
    card.OnClick();
    // A selected slot gets the red border and hides delete, and a click raises nothing.
    Assert.Equal(("2", "Ducks", false, Color.white, Color.red, (string)null), Seen(card, heard));
  }

  [Fact]
  public void TransitionScreenAnimationEndRaisesComplete()
  {
    bool done = false;
    var screen = Add<TransitionScreen>();
    screen.OnTransitionComplete.AddListener(() => done = true);
    // The animation-complete message carries no argument.
    Engine.SendMessage(screen.gameObject, "OnAnimationComplete", null);
    Assert.True(done);
  }
}
