/*
 * Unit tests for the word and title loaders, tree growth and node arithmetic, run against the
 * shipped data files. node() picks exact words by id, so the expected numbers can be worked by
 * hand. Adding a GameManager triggers its Awake, which rebuilds SentenceTree; nodeRulesAndTotals
 * then overwrites treeData directly to check the GameManager totals.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ModelTests
{
    static List<Word> words = WordUtils.loadWords();

    /// <summary>
    /// Single throws when an id is missing from the word list or appears in it more than once.
    /// </summary>
    static TreeNode node(int influence, params int[] ids)
    {
        TreeNode n = new TreeNode();
        n.influence = influence;
        n.words = ids.Select(id => words.Single(w => w.id == id)).ToList();
        return n;
    }

    [Fact]
    public void loadersAndFindersReadShippedFiles()
    {
        List<Title> titles = WordUtils.loadTitles();
        Assert.Equal(15, words.Count);
        Assert.Equal(8, titles.Count);
        Assert.Equal(new[] { "断网", "停电", "停水" }, WordUtils.findWordsByType(2, words).Select(w => w.text));
        Assert.Equal(7, WordUtils.findWordsByText("停水", words).Single().id);
        Assert.Equal("水务集团", WordUtils.findTitlesByType(6, titles).Single().author);
        // 小数点是逗号的系统上权重也不变
        System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        // de-DE writes decimals with a comma; the weight must still read as 0.2.
        Assert.Equal(0.2f, WordUtils.findWordsByText("停水", WordUtils.loadWords()).Single().weight);
        System.Globalization.CultureInfo.CurrentCulture = culture;
    }

    [Fact]
    public void treeStartsWithOriginalAndEachDayRepostsTwice()
    {
        new GameObject("GameManager").AddComponent<GameManager>();
        var data = SentenceTree.treeData;
        TreeNode root = data[0][0];
        Assert.Equal(new[] { 1, 4, 7, 10, 13 }, root.words.Select(w => w.id));
        Assert.InRange(root.influence, 20000, 119999);
        Assert.NotNull(root.author);
        // Seeded after the tree is initialised, so only the growth is repeatable.
        Random.InitState(1);
        GameManager.instance.day1tree();
        GameManager.instance.day2tree();
        GameManager.instance.day3tree();
        GameManager.instance.day4tree();
        Assert.Equal(new[] { 1, 2, 4, 8, 16 }, data.Select(l => l.Count));
        int same = 0;
        for (int l = 1; l < 5; l++)
        {
            for (int n = 0; n < data[l].Count; n++)
            {
                TreeNode c = data[l][n];
                // Two children per parent, in order; for example, layer 3 node 5 has parent node 2
                // of layer 2.
                Assert.Same(data[l - 1][n / 2], c.parent);
                Assert.Equal(new[] { 0, 1, 2, 3, 4 }, c.words.Select(w => w.type));
                same += Enumerable.Range(0, 5).Count(i => c.words[i] == c.parent.words[i]);
            }
        }
        // 子节点继承父节点的词，约三成被替换
        Assert.InRange(same, 100, 140);
    }

    [Fact]
    public void nodeRulesAndTotals()
    {
        new GameObject("GameManager").AddComponent<GameManager>();
        TreeNode root = node(1000, 1, 4, 7, 10, 13);
        TreeNode child = node(2000, 3, 4, 8, 10, 13);
        // Ids 3 and 8 differ from the root's 1 and 7 at positions 0 and 2.
        Assert.Equal(new[] { 0, 2 }, child.changeWordIndex(root));
        // 2000 * (5 - 2) / 5 = 1200.
        Assert.Equal(1200, child.calcValidInfluence(root));
        Assert.Equal(400, child.likesCount());
        Assert.Equal("全省今晚停电两小时请提前储水", child.ToString());
        SentenceTree.treeData.Clear();
        SentenceTree.treeData.Add(new List<TreeNode> { root });
        // The extra node copies the root's words.
        SentenceTree.treeData.Add(new List<TreeNode> { child, node(500, 1, 4, 7, 10, 13) });
        Assert.Same(child, SentenceTree.maxWeightNode());
        Assert.Equal(3500, GameManager.instance.influenceSum);
        // The root's 1000 and the unchanged node's 500 count in full, and the child adds 1200.
        Assert.Equal(2700, GameManager.instance.beliefNum);
        Assert.Equal(2700 * 100f / 3500, GameManager.instance.beliefrate, 4);
    }
}
