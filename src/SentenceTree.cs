/*
 * Models how one post spreads as a layered tree whose layer 0 holds a single root made of five
 * words, one for each type from 0 to 4. growTree only ever extends the newest layer, and a
 * replaced word is picked at random with weight bias from the same type. Nodes measure themselves
 * against the root by counting positions whose word id differs. treeData, allWords and allTitles
 * are static and shared, so initTree has to run before growTree.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TreeNode
{
    public TreeNode parent;
    public string author;
    public string subTitle;
    public int sourceType;
    public int influence;
    public List<Word> words = new List<Word>();

    // 与原句不同的单词下标
    public List<int> changeWordIndex(TreeNode origin)
    {
        List<int> rtValue = new List<int>();
        for (int i = 0; i < words.Count; i++)
        {
            // Compares position by position, so origin needs at least as many words; a replacement
            // that drew the same word does not count.
            if (words[i].id != origin.words[i].id) rtValue.Add(i);
        }
        return rtValue;
    }

    // 未被歪曲的单词所占的影响力
    public int calcValidInfluence(TreeNode origin)
    {
        // Integer arithmetic: influence 2000 with 2 of 5 words changed gives 2000*3/5 = 1200.
        return influence * (words.Count - changeWordIndex(origin).Count) / words.Count;
    }

    public int likesCount()
    {
        // The float product is truncated: influence 2000 with weights summing to 2 gives 400.
        return (int)(influence * words.Sum(w => w.weight) / 10);
    }

    public override string ToString()
    {
        return string.Concat(words.Select(w => w.text));
    }
}

public class SentenceTree
{
    // 每天一层，[0][0] 是原句
    public static List<List<TreeNode>> treeData = new List<List<TreeNode>>();
    private static List<Word> allWords;
    private static List<Title> allTitles;

    public static void initTree(List<Word> words, List<Title> titles)
    {
        allWords = words;
        allTitles = titles;
        treeData.Clear();
        TreeNode root = newNode(null);
        for (int type = 0; type < 5; type++)
        {
            root.words.Add(WordUtils.findWordsByType(type, words).Last());
        }
        treeData.Add(new List<TreeNode> { root });
    }

    // 每条微博被转发两次，每个词有 0.3 的概率按权重被替换
    public static void growTree()
    {
        List<TreeNode> layer = new List<TreeNode>();
        // Children are appended in parent order, so child k of a new layer has parent k/2 in the
        // layer before.
        foreach (TreeNode p in treeData[treeData.Count - 1])
        {
            for (int j = 0; j < 2; j++)
            {
                TreeNode child = newNode(p);
                foreach (Word w in p.words)
                {
                    child.words.Add(Random.Range(0f, 1f) < 0.3f ? randomWord(w.type) : w);
                }
                layer.Add(child);
            }
        }
        treeData.Add(layer);
    }

    private static TreeNode newNode(TreeNode parent)
    {
        Title title = allTitles[Random.Range(0, allTitles.Count)];
        TreeNode node = new TreeNode();
        node.parent = parent;
        node.author = title.author;
        node.subTitle = title.subTitle;
        node.sourceType = title.type;
        node.influence = Random.Range(20000, 120000);
        return node;
    }

    private static Word randomWord(int type)
    {
        List<Word> words = WordUtils.findWordsByType(type, allWords);
        // Roulette pick: with weights 0.5, 0.3, 0.2 and r = 0.6, r drops to 0.1 and then below 0,
        // which selects the second word; the final return covers float rounding.
        float r = Random.Range(0f, words.Sum(w => w.weight));
        foreach (Word w in words)
        {
            r -= w.weight;
            if (r < 0) return w;
        }
        return words[words.Count - 1];
    }

    public static TreeNode maxWeightNode()
    {
        // Searches every layer; OrderByDescending is stable, so a tie goes to the earliest node.
        return treeData.SelectMany(l => l).OrderByDescending(n => n.words.Sum(w => w.weight)).First();
    }
}
