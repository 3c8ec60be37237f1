/*
 * Scenario tests that drive the game only through Program.exec and read the results back from
 * components and SentenceTree. xUnit creates a new instance for each test, and the field
 * initializer rebuilds the scene, so each test starts from a fresh PlayerLoop and tree.
 * PlayerLoop, Input, Random and SentenceTree are static, which is why parallel runs are disabled.
 * Tests call Program.run first so that Start methods have run, and they set a seed before any day
 * grows the tree so that outcomes repeat.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// 每个玩法一个测试，通过 example 搭的场景
public class GameTests
{
    WeiboTree t = Program.buildScene();

    static string[] texts(Weibo w)
    {
        return Enumerable.Range(1, 5).Select(i => Program.word(w, i).GetComponent<TextMesh>().text).ToArray();
    }

    bool[] shown()
    {
        return t.mBtnsC.buttons.Select(b => b.activeSelf).ToArray();
    }

    float slider()
    {
        return t.mMisSLid.GetComponent<Slider>().value;
    }

    // 第一条红字的 (天, 序号, 下标)
    static int[] redWord()
    {
        // Scans layers from 1 in node order and returns the first changed word with a 0-based
        // index, so callers add 1 for TextContent; null when nothing changed.
        var data = SentenceTree.treeData;
        for (int l = 1; l < data.Count; l++)
            for (int n = 0; n < data[l].Count; n++)
                foreach (int i in data[l][n].changeWordIndex(data[0][0])) return new[] { l, n, i };
        return null;
    }

    [Fact]
    public void startShowsOriginalPostAndDay1Button()
    {
        Program.run();
        Assert.Equal("小区 今晚 停水 两小时 请提前储水", string.Join(" ", texts(Program.post(0, 0))));
        Assert.Equal(new[] { true, false, false, false }, shown());
        // With only the root, beliefNum equals influenceSum, so the slider is full.
        Assert.Equal(1f, slider());
    }

    [Fact]
    public void dayShowsRepostsWithRedWordsAndNextButton()
    {
        Program.run();
        // Day 2 is refused while only day 1's button shows, and day without a number gets help.
        Assert.Equal("第2天的按钮没有显示", Program.exec(t, "day 2"));
        Assert.StartsWith("命令:", Program.exec(t, "day"));
        Program.exec(t, "seed 3");
        Program.exec(t, "day 1");
        TreeNode root = SentenceTree.treeData[0][0];
        for (int n = 0; n < 2; n++)
        {
            TreeNode node = SentenceTree.treeData[1][n];
            string[] shownWords = texts(Program.post(1, n));
            for (int i = 0; i < 5; i++)
            {
                string plain = node.words[i].text;
                // Words that differ from the root are wrapped in red color tags; the others show
                // plain.
                Assert.Equal(node.changeWordIndex(root).Contains(i) ? "<color=red>" + plain + "</color>" : plain, shownWords[i]);
            }
        }
        Assert.Equal(new[] { false, true, false, false }, shown());
        // The slider holds belief over total influence as a fraction, not as beliefrate's percent.
        Assert.Equal((float)GameManager.instance.beliefNum / GameManager.instance.influenceSum, slider(), 4);
    }

    [Fact]
    public void fixSpendsOneCorrectionAndRestoresTheWord()
    {
        Program.run();
        Program.exec(t, "seed 1");
        Program.exec(t, "day 1");
        Program.exec(t, "day 2");
        int[] r = redWord();
        GameObject word = Program.word(Program.post(r[0], r[1]), r[2] + 1);
        string fix = "fix " + r[0] + " " + r[1] + " " + (r[2] + 1);
        Program.exec(t, fix);
        // Fixing a red word spends one correction and restores the root's word.
        Assert.Equal(9, GameManager.instance.remainModifyCount);
        Assert.Equal(SentenceTree.treeData[0][0].words[r[2]].text, word.GetComponent<TextMesh>().text);
        // Its collider is off, so fixing the same word again costs nothing.
        Assert.False(word.GetComponent<Collider2D>().enabled);
        Program.exec(t, fix);
        Assert.Equal(9, GameManager.instance.remainModifyCount);

        // With no corrections left, a fix changes neither the text nor the count.
        GameManager.instance.remainModifyCount = 0;
        r = redWord();
        word = Program.word(Program.post(r[0], r[1]), r[2] + 1);
        string red = word.GetComponent<TextMesh>().text;
        Program.exec(t, "fix " + r[0] + " " + r[1] + " " + (r[2] + 1));
        Assert.Equal(red, word.GetComponent<TextMesh>().text);
        Assert.Equal(0, GameManager.instance.remainModifyCount);
    }

    [Theory]
    [InlineData(2)]
    [InlineData(4)]
    public void endAfterDay4WinsOrLosesByBelief(int seed)
    {
        Program.run();
        Program.exec(t, "seed " + seed);
        for (int d = 1; d <= 4; d++) Program.exec(t, "day " + d);
        // The threshold is 1000000 believed influence; seed 4 reaches it and seed 2 does not.
        bool win = GameManager.instance.beliefNum >= 1000000;
        Assert.Equal(seed == 4, win);
        Assert.Equal("endshow", t.endpanel.GetComponent<Animator>().state);
        Assert.Equal(win, t.winshow.activeSelf);
        Assert.Equal(!win, t.loseshow.activeSelf);
        Assert.Equal(win, t.winAudio.isPlaying);
        Assert.Equal(!win, t.loseAudio.isPlaying);
        Assert.False(t.bgm.isPlaying);
        // ValidTxt and DisValidTxt are percentages that sum to 100 within three decimal places.
        Assert.Equal(100f, float.Parse(t.ValidTxt.text) + float.Parse(t.DisValidTxt.text), 3);
        Assert.Equal(SentenceTree.maxWeightNode().ToString(), t.WronganswerTxt.text);
        // After day 4, no day button remains.
        Assert.Equal(new[] { false, false, false, false }, shown());
    }

    [Fact]
    public void dragMovesTreeAndZoomIsClamped()
    {
        Program.run();
        Vector3 before = t.transform.position;
        Program.exec(t, "drag 3 4");
        Assert.Equal(before.x + 3, t.transform.position.x, 4);
        Assert.Equal(before.y + 4, t.transform.position.y, 4);
        Program.exec(t, "zoom 2");
        // Each zoom step changes orthographicSize, and these asserts pin its range to 5 through
        // 30.
        Assert.Equal(10f, Camera.main.orthographicSize);
        Program.exec(t, "zoom 20");
        Assert.Equal(5f, Camera.main.orthographicSize);
        Program.exec(t, "zoom -40");
        Assert.Equal(30f, Camera.main.orthographicSize);
    }

    [Fact]
    public void hoverEnlargesPost()
    {
        Program.run();
        Program.exec(t, "seed 3");
        Program.exec(t, "day 1");
        Transform post = Program.post(0, 0).transform;
        Program.exec(t, "hover 0 0");
        // Hovering scales a post to 3, and leaving restores it to 1.
        Assert.Equal(3f, post.localScale.x);
        Program.exec(t, "leave 0 0");
        Assert.Equal(1f, post.localScale.x);
        // 鼠标进入红字，整条微博放大
        int[] r = redWord();
        Program.word(Program.post(r[0], r[1]), r[2] + 1).SendMessage("OnMouseEnter");
        Assert.Equal(3f, Program.post(r[0], r[1]).transform.localScale.x);
    }
}
