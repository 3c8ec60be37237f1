// 引擎的那一份：在代码里搭场景、跑帧、送达点击（Unity 场景的替代）。
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Console host that builds the scene in code, then turns each input line into a simulated click,
/// hover, drag or scroll and prints the resulting screen.
/// </summary>
public static class Program
{
    /// <summary>
    /// Returned for an unknown verb, a wrong argument count, or an argument that fails to parse or
    /// to index.
    /// </summary>
    const string help = "命令: seed S | day N | fix L N W | hover L N | leave L N | drag X Y | zoom K | quit";

    static void Main()
    {
        WeiboTree tree = buildScene();
        // Runs frames until no coroutine is waiting, so every Start has run before the first
        // screen is printed.
        run();
        Console.WriteLine(screen(tree));
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            Console.WriteLine(exec(tree, line));
        }
    }

    public static WeiboTree buildScene()
    {
        // Empties PlayerLoop's object and coroutine lists, so a scene built again starts with
        // nothing left over.
        PlayerLoop.newScene();
        new GameObject("Main Camera").AddComponent<Camera>();
        // AddComponent runs Awake at once, so GameManager fills SentenceTree before WeiboTree
        // exists.
        new GameObject("GameManager").AddComponent<GameManager>();

        GameObject weibo = new GameObject("Weibo");
        weibo.AddComponent<SpriteRenderer>();
        Weibo w = weibo.AddComponent<Weibo>();
        // Each public Weibo field named Text… or Sprite… gets a child object of that name, written
        // back into the field; names ending in a digit, such as TextContent3, also get a
        // BoxCollider2D.
        foreach (FieldInfo f in typeof(Weibo).GetFields().Where(f => f.Name.StartsWith("Text") || f.Name.StartsWith("Sprite")))
        {
            GameObject c = new GameObject(f.Name);
            c.transform.parent = weibo.transform;
            if (f.Name.StartsWith("Sprite")) c.AddComponent<SpriteRenderer>();
            else
            {
                c.AddComponent<TextMesh>();
                c.AddComponent<Renderer>();
            }
            if (char.IsDigit(f.Name[f.Name.Length - 1])) c.AddComponent<BoxCollider2D>();
            f.SetValue(w, c);
        }
        w.boxResource = Enumerable.Range(0, 8).Select(i => new Weibo.MsgBox { Logo = new Sprite(), Back = new Sprite(), Outline = new Sprite() }).ToArray();
        w.faces = Enumerable.Range(0, 5).Select(i => new GameObject("face" + i)).ToArray();
        w.Line = new GameObject("Line");
        w.Line.AddComponent<LineRenderer>();

        // The Weibo object above stays without a parent; post and screen filter on parent != null
        // to leave it out.
        WeiboTree t = new GameObject("WeiboTree").AddComponent<WeiboTree>();
        t.weibo = weibo;
        t.mBtnsC = new GameObject("buttons").AddComponent<buttonsController>();
        t.mBtnsC.buttons = Enumerable.Range(1, 4).Select(i => new GameObject("day" + i)).ToArray();
        t.mBtnsC.hideall();
        GameObject slider = new GameObject("MissionSlider");
        slider.AddComponent<Slider>();
        t.mMisSLid = slider.AddComponent<MissionSlider>();
        t.endpanel = new GameObject("endpanel");
        t.endpanel.AddComponent<Animator>();
        t.ValidTxt = new GameObject("ValidTxt").AddComponent<Text>();
        t.DisValidTxt = new GameObject("DisValidTxt").AddComponent<Text>();
        t.WronganswerTxt = new GameObject("WronganswerTxt").AddComponent<Text>();
        t.winshow = new GameObject("winshow");
        t.loseshow = new GameObject("loseshow");
        // Both start hidden; screen reads the result from winshow.activeSelf.
        t.winshow.SetActive(false);
        t.loseshow.SetActive(false);
        t.winAudio = new GameObject("winAudio").AddComponent<AudioSource>();
        t.loseAudio = new GameObject("loseAudio").AddComponent<AudioSource>();
        t.bgm = new GameObject("bgm").AddComponent<AudioSource>();
        t.bgm.Play();
        return t;
    }

    // 跑帧，直到没有协程在等
    public static void run()
    {
        // The do-while runs at least one frame even when nothing waits; each frame adds 0.1 s, so
        // a 1 s wait takes ten frames.
        do PlayerLoop.frame(0.1f);
        while (PlayerLoop.waiting);
    }

    public static Weibo post(int layer, int number)
    {
        // Gives null when no placed post matches; the call after it then throws, and exec answers
        // with help.
        return UnityEngine.Object.FindObjectsOfType<Weibo>().FirstOrDefault(w => w.transform.parent != null && w.layer == layer && w.number == number);
    }

    public static GameObject word(Weibo w, int index)
    {
        // index counts from 1; with no matching TextContent field, GetField gives null and the
        // call throws.
        return (GameObject)typeof(Weibo).GetField("TextContent" + index).GetValue(w);
    }

    public static string exec(WeiboTree t, string line)
    {
        string[] a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            int[] n = a.Skip(1).Select(int.Parse).ToArray();
            // The key is the verb plus the count of integer arguments, so fix 2 1 3 becomes fix3;
            // a non-integer argument throws in int.Parse first.
            switch (a[0] + n.Length)
            {
                case "seed1": UnityEngine.Random.InitState(n[0]); break;
                case "day1":
                    // A day outside 1..4 throws on the array index and yields help.
                    if (!t.mBtnsC.buttons[n[0] - 1].activeSelf) return "第" + n[0] + "天的按钮没有显示";
                    t.gameObject.SendMessage("day" + n[0]);
                    break;
                case "fix3": word(post(n[0], n[1]), n[2]).SendMessage("OnMouseDown"); break;
                case "hover2": post(n[0], n[1]).gameObject.SendMessage("OnMouseEnter"); break;
                case "leave2": post(n[0], n[1]).gameObject.SendMessage("OnMouseExit"); break;
                case "drag2":
                    // The first frame sees the press at the origin, and the second sees the button
                    // still held at (X, Y); endFrame clears the down flag after each frame, so
                    // this order matters.
                    Input.mousePosition = Vector3.zero;
                    Input.press();
                    PlayerLoop.frame(0.1f);
                    Input.mousePosition = new Vector3(n[0], n[1]);
                    PlayerLoop.frame(0.1f);
                    Input.release();
                    break;
                case "zoom1":
                    // One unit per frame because endFrame zeroes the scroll; zoom -3 sends -1
                    // three times.
                    for (int i = 0; i < Math.Abs(n[0]); i++)
                    {
                        Input.scrollBy(Math.Sign(n[0]));
                        PlayerLoop.frame(0.1f);
                    }
                    break;
                default: return help;
            }
        }
        catch (Exception e) when (!(e is TargetInvocationException))
        {
            return help;
        }
        // Lets coroutines started by the command finish before the screen is drawn.
        run();
        return screen(t);
    }

    public static string screen(WeiboTree t)
    {
        var posts = UnityEngine.Object.FindObjectsOfType<Weibo>().Where(w => w.transform.parent != null).OrderBy(w => w.layer).ThenBy(w => w.number);
        // One line per placed post, ordered by layer and then number; (放大) marks a post scaled
        // above 1.
        string s = string.Join("\n", posts.Select(w => w.layer + "-" + w.number + " " + w.Name + " " + w.Subtitle + " " + w.Logo + " " + w.Read + " " + w.Nice
            + (w.transform.localScale.x > 1 ? " (放大)" : "") + " | " + string.Join(" ", Enumerable.Range(1, 5).Select(i => word(w, i).GetComponent<TextMesh>().text))));
        s += "\n剩余修改 " + GameManager.instance.remainModifyCount + "  进度 " + t.mMisSLid.GetComponent<Slider>().value.ToString("P0")
            + "  按钮 " + string.Join(",", t.mBtnsC.buttons.Where(b => b.activeSelf).Select(b => b.name))
            + "  相机 " + Camera.main.orthographicSize + "  位置 " + t.transform.position;
        // Animator.state stays null until Play is called on endpanel, so the result block appears
        // only after that.
        if (t.endpanel.GetComponent<Animator>().state != null)
        {
            s += "\n" + (t.winshow.activeSelf ? "胜利" : "失败") + "  相信真相 " + t.ValidTxt.text + "%  相信谣言 " + t.DisValidTxt.text
                + "%  错误答案 " + t.WronganswerTxt.text + "  音乐 " + (t.winAudio.isPlaying ? "winAudio" : t.loseAudio.isPlaying ? "loseAudio" : "bgm");
        }
        return s;
    }
}
