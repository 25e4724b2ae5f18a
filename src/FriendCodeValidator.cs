/*
 * Filters each character typed into a TextMeshPro input field so the text keeps the shape of a
 * friend code: three groups of letters separated by dashes, then a third dash and at most two
 * digits, as in bat-ball-duck-42. Each keystroke is normalised and inserted at the caret into a
 * trial copy, and then the whole trial string is rescanned. The text is replaced only when that
 * scan passes. A rejected keystroke returns the null character and leaves the text as it was.
 */
using System;
using TMPro;
using UnityEngine;

[CreateAssetMenu(fileName = "FriendCodeValidator", menuName = "Validators/FriendCode")]
public class FriendCodeValidator : TMP_InputValidator
{
    /// <summary>
    /// The words are all lower case, matching the lowering of typed letters, and only the
    /// suggestion branch of Validate reads this list.
    /// </summary>
    static private readonly string[] friendCodeWords = {
          "across","action","air","all","anchor","appeal",
          "area","arm","around","ashes","asking","average",
          "away","back","backing","bad","badger","baggy",
          "bail","ball","bang","bat","batter","batting",
          "beamer","beat","beehive","beer","behind",
          "belter","bend","best","biffer","bite","blind",
          "blob","block","blocker","bodyline","boot",
          "bottom","bounce","bouncer","bowl","bowled",
          "bowler","bowling","box","brace","break",
          "buffet","bully","bump","bumper","bunny",
          "bunsen","buzzer","bye","call","cap","captain",
          "carrom","carry","castled","catch","caught",
          "century","chance","change","charge",
          "chase","check","cherry","chest","chin",
          "chinese","chop","chuck","chucker",
          "circle","class","clean","clip","close",
          "club","collapse","contact","cordon",
          "corker","corner","county","cover","cow",
          "cradle","crease","cricket","crusher",
          "cut","cutter","daddy","daisy","dance",
          "day","dead","death","deep","delay",
          "delivery","diamond","dibbly","dink",
          "dinner", "dipper", "direct", "dobbing",
          "dobbler",
          "dobbly","dog","dolly","donkey","doosra",
          "dot","double","down","drag","draw",
          "drift","drinks","drive","drop","dropper",
          "duck",
          "dugout", "edge", "eleven", "end","express",
          "extra","face","fall","farm","fast",
          "feather","fell","fence","ferret","field",
          "fielder","figures","fine","finger","first",
          "fishing","fixing","flash","flat","flick",
          "flight","flipper","floater","fly","follow",
          "foot","form","forward","four","free",
          "french","fritz","front","fruit","full","game",
          "gap","gate","given","glance","glove",
          "golden","good","googly","gouging","gozza",
          "graph",
          "grass","green","grip","ground","grubber",
          "guard","gully","hack","half","hand",
          "handled","harrow","haul","helmet","hill",
          "hip","hit","hitter","hoick","hole",
          "hoodoo","hook","hoop","hop","hot","howzat",
          "hundred",
          "hutch", "in", "infield","innings","inside",
          "inswing",
          "jack","jaffa","keeper","king","knock",
          "knuckle","kolpak","kwik","lap","lappa",
          "laws",
          "leave","left","leg","leggie","legs",
          "length",
          "life","light","line","lob","loft","lolly",
          "loop",
          "loss","lost","lower","lunch","maiden","man",
          "mankad","mark","match","medium","mid",
          "middle",
          "milking","music","nelson","nervous","nets",
          "new","nibble","nick","no","number","nurdle",
          "odds",
          "off","on","one","opener","order","out",
          "over",
          "pace","pad","paddle","pair","par","pea",
          "peach",
          "pegs", "perfume", "pick", "picket", "pie",
          "pinch",
          "pink","pint","pitch","platinum","play",
          "player","playing", "plumb",
          "points","pongo","popper","popping",
          "powerplay","pull","pursuit","push","put",
          "quick","quota","rabbit","rain","ramp",
          "rate",
          "ratio","rattle","red","referee","release",
          "reserve","rest",
          "result","retire","reverse","review","rib",
          "right","ring","road","rogers","roller",
          "rope","rotate","rough","round","rounder",
          "royal","rubber","run","runner","safe",
          "salad","sawn","scoop","scorer","scramble",
          "screen","seam","seamer","sent","series",
          "session","shelled","shooter","short","shot",
          "side",
          "sight","silly","single","sitter","six",
          "sixer",
          "skiddy","skier","skipper","skyline","slash",
          "sledging","slice","slider","slingy","slips",
          "slog","slogger","slow","snick","soft","spell",
          "spider", "spin", "spirit","splice","spot",
          "square","stance","stand","start","steaming",
          "sticky","stock","stodger","stop","straight",
          "stranded","street","strike","striker","stroke",
          "stumped","stumping","stumps","sub",
          "sun","sundry","super", "surrey", "sweep",
          "sweet","swerve","swing","swish",
          "switch","tall",
          "tamper","tape","target","tea","teesra",
          "test","textbook","theory","third","through",
          "throw","tickle","tied","timber","time",
          "timed","toe","ton","top","top","toss","toss",
          "tour",
          "track","trimmer","trundler","turn",
          "tweaker","twelfth","two",
          "umpire","under","up","upper","uppish","upstairs",
          "vee","very","village","volley",
          "waft","wag","wagon","wait","waiter","walk",
          "wash","wearing","wheel","white","whites",
          "wicket","wide","win","wisden","worm","wrist",
          "wrong", "yes","yips","yorker","zooter"
    };

    /// <summary>
    /// Entry point that TextMeshPro calls for each typed character; it delegates to the overload
    /// below with autoSuggest set to true.
    /// </summary>
    public override char Validate(ref string text, ref int pos, char ch)
    {
        return Validate(ref text, ref pos, ch, true);
    }

    public char Validate(ref string text, ref int pos, char ch, bool autoSuggest)
    {
        autoSuggest = false;
        if (pos != text.Length)
        {
            autoSuggest = false;
        }

        // Digits and dashes pass unchanged, a space becomes a dash and any letter is lowered,
        // while any other character is rejected at once. Char.IsLetter also accepts non-ASCII
        // letters, and these are lowered the same way.
        if (!Char.IsDigit(ch))
        {
            if (ch == ' ')
            {
                ch = '-';
            }
            else if (ch != '-')
            {
                if (Char.IsLetter(ch))
                {
                    ch = char.ToLower(ch);
                }
                else
                {
                    return '\0';
                }
            }
        }

        // try that 
        string newText = text.Insert(pos, ch.ToString());
        // pos moves past the inserted character before the scan, so on acceptance the caret sits
        // right after it.
        ++pos;

        // acc collects the letters of the group after the last dash, digs counts digits after the
        // third dash, and dash counts the dashes seen so far.
        string acc = "";
        int digs = 0;
        int dash = 0;
        for (int i = 0; i < newText.Length; ++i)
        {
            char c = newText[i];
            // Before the third dash only letters and dashes are allowed, so a digit typed into a
            // word group is rejected. Groups may be empty, so a string such as -- passes.
            if (dash <= 2)
            {
                if (Char.IsLetter(c))
                {
                    acc += c;
                }
                else if (c == '-')
                {
                    acc = "";
                    ++dash;
                }
                else
                {
                    return '\0';
                }
            }
            else if (dash == 3)
            {
                if (Char.IsDigit(c))
                {
                    if (digs == 2)
                    {
                        return '\0';
                    }
                    else
                    {
                        ++digs;
                    }
                }
                else
                {
                    return '\0';
                }
            }
        }
        if (autoSuggest)
        {
            int matchCount = 0;
            string s = "";
            int al = acc.Length;
            foreach (string w in friendCodeWords)
            {
                if (acc.Length <= w.Length && w.Substring(0, al) == acc)
                {
                    ++matchCount;
                    if (matchCount == 1)
                    {
                        s = w;
                    }
                }
            }

            if (matchCount == 1)
            {
                --al;
                string p = s.Substring(al, s.Length - al) + "-";
                text += p;
                pos += p.Length;
            }
            else
            {
                text = newText;
            }
        }
        else
        {
            // The accepted trial string replaces the text, and the normalised character, not the
            // typed one, is returned.
            text = newText;
        }
        return ch;
    }
}
