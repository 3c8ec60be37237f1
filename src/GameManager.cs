/*
 * Keeps the one GameManager reference, fills SentenceTree from the loaded words and titles in
 * Awake, and works out belief totals over every tree node against the root; each dayNtree call
 * adds one tree layer.
 */
using System.Linq;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public static GameManager instance;

    // 剩余修改次数
    public int remainModifyCount = 10;

    public int influenceSum
    {
        get { return SentenceTree.treeData.SelectMany(l => l).Sum(n => n.influence); }
    }

    public int beliefNum
    {
        get { return SentenceTree.treeData.SelectMany(l => l).Sum(n => n.calcValidInfluence(SentenceTree.treeData[0][0])); }
    }

    public float beliefrate
    {
        // influenceSum is checked first, so beliefNum, which reads treeData[0][0], is not
        // evaluated when the tree is empty; for example, 2700 of 3500 gives about 77.14.
        get { return influenceSum == 0 ? 0 : beliefNum * 100f / influenceSum; }
    }

    void Awake()
    {
        instance = this;
        SentenceTree.initTree(WordUtils.loadWords(), WordUtils.loadTitles());
    }

    public void day1tree() { SentenceTree.growTree(); }
    public void day2tree() { SentenceTree.growTree(); }
    public void day3tree() { SentenceTree.growTree(); }
    public void day4tree() { SentenceTree.growTree(); }
}
