/*
 * Builds game components by hand, as their scenes would, and drives them by calling their event
 * handlers and by stepping the engine. xUnit makes a new instance for each test, so the
 * constructor resets the engine before each one. Add sets fields between Engine.BeginBuild and
 * EndBuild; time moves only through Engine.Step, in fixed steps of 1/60 s, and mouse input goes
 * through the Input stub.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using Xunit;
using V2 = UnityEngine.Vector2;

// Components that only scenes wire: built as a scene builds them, driven as its events drive them.
public class ComponentsTests
{
  /// <summary>
  /// Frames(0.5f) therefore runs about 30 steps; float sums can add one.
  /// </summary>
  const float Dt = 1 / 60f;

  public ComponentsTests() { Engine.Reset(); PlayerPrefs.FilePath = null; }

  static T Add<T>(string name, Action<T> set = null) where T : Component
  {
    Engine.BeginBuild();
    T c = new GameObject(name, typeof(RectTransform)).AddComponent<T>();
    set?.Invoke(c);
    Engine.EndBuild();
    return c;
  }

  /// <summary>
  /// worldPositionStays is false, so the x and z given become the local position directly, with y
  /// 0.
  /// </summary>
  static GameObject Child(Component parent, string name, float x = 0, float z = 0)
  {
    GameObject go = new GameObject(name, typeof(RectTransform));
    go.transform.SetParent(parent.transform, false);
    go.transform.localPosition = new Vector3(x, 0, z);
    return go;
  }

  /// <summary>
  /// The n children are made in sibling order, and that order is how each layout test names them.
  /// </summary>
  static RectTransform[] Kids(Component parent, int n) => Enumerable.Range(0, n).Select(i => (RectTransform)Child(parent, "Item").transform).ToArray();
  static RectTransform RT(Component c) => (RectTransform)c.transform;
  /// <summary>
  /// Capped at 1200 steps, 20 s of game time, so a condition that never holds ends the loop and the
  /// asserts after it fail instead of the test hanging.
  /// </summary>
  static void Until(Func<bool> done) { for (int i = 0; i < 1200 && !done(); i++) Engine.Step(Dt); }
  static void Frames(float seconds) { for (float t = 0; t < seconds; t += Dt) Engine.Step(Dt); }

  static BatterGame NewBatter() => Add<BatterGame>("BatterGame", g =>
    (g.BounceTime, g.ShotSpeed, g.StartPosition, g.EndPosition) = (0.5f, 9, new Vector3(0, 2, 0), 10));

  [Fact]
  public void BatterGameScoresPressByDistanceFlown()
  {
    var game = NewBatter();
    bool result = false;
    game.GameResult.AddListener(() => result = true);
    game.Begin();
    game.OnOpenAnimationCompleted();
    var ball = game.Ball.transform;
    Frames(0.75f);
    // At 0.75 s, past the 0.5 s BounceTime, the ball has risen but not yet moved along x.
    Assert.True(ball.localPosition.x == 0 && ball.localPosition.y > 1.5f);
    Until(() => ball.localPosition.x > 7);
    // The score is the distance flown over EndPosition 10: stopping at x 7.2 gives 0.72.
    float x = ball.localPosition.x / 10;
    game.OnMouseDown();
    var bar = game.PowerBar;
    Assert.Equal((x, "3", true, false), (game.GetScore(), game.PowerupPoints.text, game.Powerup.activeSelf, game.Animator.GetBool("OPEN")));
    // The score is split into thirds: at 0.72 green and yellow are full at 0.3333 and red holds
    // 0.72 − 0.6666 = 0.0534.
    Assert.Equal((0.3333f, 0.3333f, x - 0.6666f), (bar.Green, bar.Yellow, bar.Red));
    Engine.Step(Dt);
    // After one step the green share 0.3333 shows as a bar 33.33 wide.
    Assert.Equal(33.33f, bar.GreenBar.sizeDelta.x, 2);
    game.OnCloseAnimationCompleted();
    // Closing fires GameResult and deactivates the game.
    Assert.True(result && !game.gameObject.activeSelf);
  }

  [Fact]
  public void BatterGameFloorsScoreIgnoresPressOutsideFlight()
  {
    var game = NewBatter();
    game.Begin();
    game.OnOpenAnimationCompleted();
    Frames(0.5f);
    game.OnMouseDown();
    // A press at 0.5 s, before the ball moves, is ignored.
    Assert.False(game.Powerup.activeSelf);
    Until(() => game.Ball.transform.localPosition.x > 0);
    game.OnMouseDown();
    // A press on the first step of flight gives the floor score 0.1 and 1 point.
    Assert.Equal((0.1f, 1), (game.GetScore(), game.GetPoints()));
    game.Begin();
    game.OnOpenAnimationCompleted();
    Until(() => game.Powerup.activeSelf);
    var bar = game.PowerBar;
    // In a round with no press the result still shows, at 0.1, all of it green.
    Assert.Equal((0.1f, "1", 0.1f, 0f, 0f), (game.GetScore(), game.PowerupPoints.text, bar.Green, bar.Yellow, bar.Red));
  }

  // Main camera: orthographic, 10 units high. Ball at the origin, target "Sphere" behind its centre.
  static BowlerGame NewBowler()
  {
    var camera = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
    (camera.orthographic, camera.transform.position) = (true, new Vector3(0, 0, -10));
    var game = Add<BowlerGame>("BowlerGame", g =>
    {
      // Ball collider of radius 1 at the origin, Reference at x 2, Button at x 1, and the target
      // Sphere, radius 0.3, at z 1.5.
      var ball = g.BowlerBall = Child(g, "Ball").AddComponent<GameBall>();
      ball.gameObject.AddComponent<SphereCollider>().radius = 1;
      (ball.Reference, ball.Button) = (Child(ball, "Reference", 2), Child(ball, "Button", 1));
      Child(ball, "Sphere", 0, 1.5f).AddComponent<SphereCollider>().radius = 0.3f;
    });
    // Wired here as the scene would wire them.
    game.BowlerBall.TargetHit.AddListener(game.OnTargetHit);
    game.BowlerBall.TargetMiss.AddListener(game.OnTargetMiss);
    return game;
  }

  static void Mouse(float x, bool press, float dx = 0)
  {
    // Converts x in world units to pixels at Screen.height / 10 per unit from the screen centre,
    // plus dx raw pixels: x 0.7 lands 0.07 × Screen.height right of centre.
    Input.SetMousePosition(new Vector3(Screen.width / 2f + x * Screen.height / 10f + dx, Screen.height / 2f));
    if (press) Input.PressMouseButton(); else Input.ReleaseMouseButton();
    Engine.Step(Dt);
  }

  static void Tap(float x) { Mouse(x, true); Mouse(x, false); }

  [Fact]
  public void BowlerGameSpinThenTapOnTargetScoresHit()
  {
    var game = NewBowler();
    bool result = false;
    game.GameResult.AddListener(() => result = true);
    game.Begin();
    game.OnOpenAnimationCompleted();
    Mouse(0, true);
    Mouse(0, true, 600);
    Frames(0.5f);
    // Pressed at the centre, dragged 600 px while held, held 0.5 s, then released.
    Mouse(0, false, 600);
    Assert.Equal(0.33f, game.PowerBar.Green, 4);
    Tap(0);
    // 0.33 + 0.165 + 0.33 = 0.825.
    Assert.Equal(0.33f + 0.5f * 0.33f + 0.33f, game.GetScore(), 4);
    Assert.Equal(("+", "3", true), (game.PowerupPlus.text, game.PowerupPoints.text, game.Animator.GetBool("TARGET")));
    game.OnCloseAnimationCompleted();
    // Closing fires GameResult and resets the score and the green bar to 0.
    Assert.Equal((true, 0f, 0f), (result, game.GetScore(), game.PowerBar.Green));
  }

  [Fact]
  public void BowlerGameMissAndTimeOutScoreSpeedOnly()
  {
    var game = NewBowler();
    (string, string) Texts() => (game.Countdown.text, game.PowerupPoints.text);
    game.Begin();
    Tap(0.7f);
    Frames(6);
    // Before OnOpenAnimationCompleted a tap and six seconds change nothing: the countdown stays at
    // 5 and no points show.
    Assert.Equal(("5", ""), Texts());
    game.OnOpenAnimationCompleted();
    Tap(0.7f);
    // A tap 0.7 units right of centre scores only 0.03, worth 1 point, and closes the game.
    Assert.Equal(("+", "1", 0.03f, false), (game.PowerupPlus.text, game.PowerupPoints.text, game.GetScore(), game.Animator.GetBool("OPEN")));
    game.OnCloseAnimationCompleted();
    game.Begin();
    game.OnOpenAnimationCompleted();
    Frames(4.5f);
    Assert.Equal(("1", ""), Texts());
    Frames(0.6f);
    // The countdown shows 1 at 4.5 s and 0 after another 0.6 s, when the round ends with 1 point
    // and closes.
    Assert.Equal((("0", "1"), false), (Texts(), game.Animator.GetBool("OPEN")));
  }

  [Fact]
  public void HelpScreenShowsEachPageOnce()
  {
    Sprite[] faces = { Sprite.Create(null, default, default, 1), Sprite.Create(null, default, default, 1) };
    var help = Add<HelpScreen>("HelpScreen", h => h.CorkerSprites = faces);
    help.gameObject.SetActive(false);
    int batter = 0, bowler = 0;
    (bool, Sprite, int, int) State() => (help.gameObject.activeSelf, help.CorkerImage.sprite, batter, bowler);
    help.BatterMiniGame(() => batter++);
    Assert.Equal(((true, faces[0], 0, 0), "Powerful Batter Boost!"), (State(), help.Title.text));
    help.OnCloseButton();
    // Closing runs the callback and sets HELP_batter_mini_game to 1; a second request for that
    // page skips it and runs the callback at once, while the bowler page, with the second face,
    // still shows once.
    Assert.Equal(((false, faces[0], 1, 0), 1), (State(), PlayerPrefs.GetInt("HELP_batter_mini_game")));
    help.BatterMiniGame(() => batter++);
    Assert.Equal((false, faces[0], 2, 0), State());
    help.BowlerMiniGame(() => bowler++);
    Assert.Equal((true, faces[1], 2, 0), State());
    help.OnCloseButton();
    Assert.Equal((false, faces[1], 2, 1), State());
  }

  [Fact]
  public void CompositeTextureBlendsLayersAtHalfSizeViaMain()
  {
    var (server, host) = Harness.Start("components");
    try
    {
      CompositeTexture Composite(params CompositeTexture.Layer[] layers)
      {
        var ct = ScriptableObject.CreateInstance<CompositeTexture>();
        (ct.Size, ct.Background, ct.Layers) = (new(8, 8), new(0, 0, 255, 255), layers);
        return ct;
      }
      var red = new AssetReference("left_half_red"); // 4x4: left half opaque red, right half clear
      // The first layer's red half covers 8×8 columns 0–1 of rows 0–3, which halve to column 0 of
      // rows 0–1 (pixels 0 and 4); the flipped copy at (4,4) covers columns 6–7 of rows 4–7, which
      // halve to column 3 of rows 2–3 (pixels 11 and 15), blended at half opacity into
      // (127,0,127).
      var layered = Composite(new() { Texture = red }, new() { Texture = red, Position = new Vector2Int(4, 4), FlipX = true, Opacity = 0.5f });
      var plain = Composite();
      var missing = Composite(new CompositeTexture.Layer { Texture = new AssetReference("no_such_texture") }); // fails to load: background only
      int count = Main.Instance.GetLoadCount();
      foreach (var ct in new[] { layered, plain, missing }) Main.Instance.Load(ct);
      // The three loads are counted from the number taken before them.
      Assert.True(host.RunUntil(() => Main.Instance.GetLoadCount() == count + 3));
      Color32 b = new(0, 0, 255, 255), r = new(254, 0, 0, 255), h = new(127, 0, 127, 255);
      Assert.Equal(new[] { r, b, b, b, r, b, b, b, b, b, b, h, b, b, b, h }, layered.Texture.GetPixels32());
      Assert.Equal(Enumerable.Repeat(b, 16), plain.Texture.GetPixels32());
      Assert.Equal(Enumerable.Repeat(b, 16), missing.Texture.GetPixels32());
      // Marked dirty, a composite built at once builds again; one loaded with no loader still gets its texture.
      plain.OnValidate();
      Main.Instance.Load(plain);
      Assert.True(host.RunUntil(() => Main.Instance.GetLoadCount() == count + 4));
      var alone = Composite();
      alone.Load();
      Assert.Equal(Enumerable.Repeat(b, 16), alone.Texture.GetPixels32());
    }
    finally { Harness.Stop(server); }
  }

  [Fact]
  public void CompositedMeshGetsSharedCompositorsRender()
  {
    var prefab = Add<Compositor>("Compositor Prefab", c => c.RenderTexture = new RenderTexture(512, 512, 24));
    Texture2D[] layers = { new(4, 4), new(4, 4) };
    var baseMaterial = new Material((Shader)null);
    var meshes = new[] { "Card", "Card2" }.Select(n => Add<CompositedMesh>(n, m =>
      (m.Layers, m.MeshBaseMaterial, m.CompositeMaterial, m.Compositor) = (layers, baseMaterial, 1, prefab.gameObject))).ToArray();
    Engine.Step(Dt);
    // Single proves that one step leaves just one Compositor, shared by both meshes.
    var shared = Engine.FindObjectsOfType<Compositor>().Single(c => c.name == "Compositor");
    Assert.Equal(new Texture[] { layers[0], layers[1], null }, shared.Layers.Take(3).Select(l => l.texture));
    foreach (Material[] slots in meshes.Select(m => m.GetComponent<MeshRenderer>().materials))
      Assert.Equal(("CompositedTextures", 512, "", (Texture)null), (slots[1].name, slots[1].mainTexture.width, slots[0].name, slots[0].mainTexture));
  }

  [Fact]
  public void DataTableStripesRowsAndSizesColumns()
  {
    DataTable.Column Column(string name, int width, int font = 0) => new() { Name = name, Width = width, FontSize = font };
    var table = Add<DataTable>("Table", t =>
    {
      (t.Columns, t.Title, t.HighlightRow, t.RowHeight, t.FontSize) = (new[] { Column("Player", 2), Column("Runs", 1, 20), Column("Balls", 1) }, "Batting", 3, 30, 24);
      // Each GameObject field gets a placeholder tagged with its own name, so the rows built from
      // it can be told apart by tag.
      foreach (var f in typeof(DataTable).GetFields().Where(f => f.FieldType == typeof(GameObject)))
        f.SetValue(t, new GameObject(f.Name, typeof(RectTransform)) { tag = f.Name });
    });
    table.Clear();
    for (int i = 0; i < 3; i++) table.AddRow();
    table.SetCell(0, "Ann");
    table.SetIntegerCell(1, 42);
    table.AddTotalRow();
    RT(table).sizeDelta = new(400, 0);
    Engine.Step(Dt);
    var rows = table.transform.Cast<Transform>().ToArray();
    // Title, heading, odd, even, the third data row as the highlight row, then the total row,
    // whose third cell comes from TotalCellPrefab.
    Assert.Equal("TitlePrefab HeadingRowPrefab OddRowPrefab EvenRowPrefab HighlightRowPrefab TotalRowPrefab TotalCellPrefab",
      string.Join(" ", rows.Select(r => r.tag).Append(rows[5].GetChild(2).tag)));
    // Each entry is a cell's text followed by its font size: "4220" is 42 at size 20.
    Assert.Equal(new[] { "Batting36", "Player24", "Runs24", "Balls24", "Ann24", "4220", "36" }, new[] { 0, 1, 4 }.SelectMany(i => rows[i].GetComponentsInChildren<TMP_Text>().Select(c => c.text + c.fontSize)));
    var cells = rows[4].Cast<RectTransform>().ToArray();
    // 400 split 2:1:1 gives widths 200, 100, 100 at x 0, 200 and 300.
    Assert.Equal(new[] { 0f, 200, 300, 200, 100, 100 }, cells.Select(r => r.localPosition.x).Concat(cells.Select(r => r.sizeDelta.x)));
    // Six rows of 30 make the height 180.
    Assert.Equal(new V2(400, 180), RT(table).sizeDelta);
  }

  [Fact]
  public void LayoutsShareWidthByFlexAndScaleGridToFit()
  {
    var row = Add<JLayout>("Row", j => j.Spacing = 10);
    var items = Kids(row, 3);
    for (int i = 0; i < 2; i++) items[i].gameObject.AddComponent<LayoutElement>().flexibleWidth = i + 1; // the third has none: 1
    RT(row).sizeDelta = new(420, 50);
    // 420 minus two gaps of 10 leaves 400, shared by flex 1:2:1 as 100, 200, 100, placed at 0, 110
    // and 320, with each item's height following the row's 50.
    Assert.Equal(new V2[] { new(0, 0), new(110, 0), new(320, 0), new(100, 50), new(200, 50), new(100, 50) },
      items.Select(r => r.anchoredPosition).Concat(items.Select(r => r.sizeDelta)));
    var bag = Add<BagLayout>("Bag", b => b.BaseHeight = 100);
    items = Kids(bag, 5);
    RT(bag).sizeDelta = new(300, 200);
    Assert.Equal(new V2[] { new(50, -50), new(150, -50), new(250, -50), new(75, -150), new(225, -150) }, items.Select(r => r.anchoredPosition));
    // Five items in 300×200 make one line of three 100-wide cells and one of two 150-wide cells,
    // and the last item is 150×100 at scale 0.9.
    Assert.Equal((new V2(150, 100), new Vector3(0.9f, 0.9f, 1)), (items[4].sizeDelta, items[4].localScale));
    // a full last line keeps the cell width; no BaseHeight keeps scale 1
    bag = Add<BagLayout>("Bag");
    items = Kids(bag, 4);
    RT(bag).sizeDelta = new(300, 200);
    Assert.Equal(new[] { 75f, 225, 75, 225 }, items.Select(r => r.anchoredPosition.x));
    Assert.Equal(Vector3.one, items[3].localScale);
  }

  [Fact]
  public void ScrollListDragScrollsWithinTopAndBottom()
  {
    var list = Add<ScrollList>("List", l => (l.Top, l.Bottom) = (10, 20));
    Transform s = list.Scrollable.transform;
    var items = Kids(s, 5);
    for (int i = 0; i < 5; i++) items[i].anchoredPosition = new(0, -50 - 100 * i);
    RT(list).sizeDelta = new(200, 300);
    Engine.Step(Dt);
    // The content starts at Top, −10, and takes the list's width of 200.
    Assert.Equal((-10f, 200f), (s.localPosition.y, RT(s).sizeDelta.x));
    float Drag(float y) { list.OnBeginDrag(new(null)); list.OnDrag(new(null) { position = new(0, y) }); return s.localPosition.y; }
    // Each drag to y 100 moves the content up 150: −10 goes to 140; the second would pass 220, the
    // bottom limit, and stops there; a drag down returns it to Top.
    Assert.Equal((140f, 220f, -10f), (Drag(100), Drag(100), Drag(-400)));
    var early = Add<ScrollList>("Early"); // dragged before any size change
    Kids(early.Scrollable.transform, 1)[0].anchoredPosition = new(0, -500);
    Engine.Step(Dt);
    early.OnDrag(new(null) { position = new(0, 100) });
    // With no OnBeginDrag and no size change, the drag still moves the content up 150.
    Assert.Equal(150f, early.Scrollable.transform.localPosition.y);
  }
}
