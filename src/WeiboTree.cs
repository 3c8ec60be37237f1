/*
 * Shows the post tree in SentenceTree.treeData one layer at a time: layer 0 starts on the first
 * frame, and layers 1 to 4 start from the day buttons after GameManager rebuilds the data. Each
 * node is spawned once as a Weibo card and recorded in weiboTree so that child cards can find
 * their parent's card for the connecting line. Cards appear every three seconds, and the tree is
 * centered on each new card while influence totals feed the slider. The tree can be dragged with
 * the mouse and zoomed with the wheel, and layer 4 ends the game.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class WeiboTree : MonoBehaviour
{

    private GameManager mGameManger;

    public GameObject weibo;
    public buttonsController mBtnsC;
    public MissionSlider mMisSLid;
    public GameObject endpanel;
    public Text ValidTxt;
    public Text DisValidTxt;
    public Text WronganswerTxt;
    public GameObject winshow;
    public GameObject loseshow;
    public AudioSource winAudio;
    public AudioSource loseAudio;
    public AudioSource bgm;
    public bool isaNewDay;

    private int totalInfluence;
    private int totalValid;

    //虚拟存储树
    private Dictionary<TreeNode, GameObject> weiboTree;
    /// <summary>
    /// nodeTree[0][0] is the root sentence that changed words and valid influence are measured
    /// against.
    /// </summary>
    private List<List<TreeNode>> nodeTree;
    // 线的 格子长宽
    public float LineHeight = 6;
    public float LineWeight = 2.5f;
    public float LineMaxWidth = 50;

    //相机缩放控制
    private float _cameraSize = 12f;
    /// <summary>
    /// With the defaults, setting 31 stores 30 and setting 4 stores 5.
    /// </summary>
    public float cameraSize
    {
        set
        {
            if (value > MaxCamaraSize)
            {
                _cameraSize = MaxCamaraSize;
            }
            else if (value < MinCamaraSize)
            {
                _cameraSize = MinCamaraSize;
            }
            else
            {
                _cameraSize = value;
            }
        }
        get
        {
            return _cameraSize;
        }
    }

    public float MaxCamaraSize = 30f;
    public float MinCamaraSize = 5f;

    bool flag = true;
    Vector3 deltaPostion = Vector3.zero;
    Vector3 screenPosition = Vector3.zero;
    // Use this for initialization
    void Start()
    {
        mGameManger = GameManager.instance;
        nodeTree = SentenceTree.treeData;
        weiboTree = new Dictionary<TreeNode, GameObject>();
    }

    // Update is called once per frame
    void Update()
    {
        // Runs once, on the first frame, after Start has filled nodeTree.
        if (flag)
        {
            StartCoroutine(updateWeiboTree(0));
            flag = false;
        }

        // The press stores the mouse's world point and the tree position; while the button is
        // held, the tree moves by however far the mouse has travelled in world space.
        if (Input.GetMouseButtonDown(0))
        {
            deltaPostion = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            screenPosition = gameObject.transform.position;
        }

        if (Input.GetMouseButton(0))
        {
            gameObject.transform.position = screenPosition - deltaPostion + Camera.main.ScreenToWorldPoint(Input.mousePosition);

        }
        if (Input.mouseScrollDelta.y > 0)
        {
            cameraSize--;
        }
        else if (Input.mouseScrollDelta.y < 0)
        {
            cameraSize++;
        }

        Camera.main.orthographicSize = cameraSize;
    }

    /// <summary>
    /// Moves the tree by the offset that brings target to world (0, 1.2, 0) in 0.3 seconds; a card
    /// at (10, -9, 0) moves the tree by (-10, 10.2, 0).
    /// </summary>
    private void MoveToCenter(GameObject target)
    {
        Vector3 cur = target.transform.position;
        Vector3 direct = Vector3.zero - cur - Vector3.down * 1.2f;
        iTween.MoveBy(gameObject, direct, 0.3f);
    }

    /// <summary>
    /// After the loop, the slider takes GameManager's totals and the day buttons reappear. On layer
    /// 4 the end panel plays, and the result is a win only when beliefNum is at least 1,000,000.
    /// </summary>
    IEnumerator updateWeiboTree(int layer)
    {

        for (int i = 0; i < nodeTree[layer].Count; i++)
        {
            GameObject temp = UpdateNode(nodeTree[layer][i], layer, nodeTree[layer].Count, i);
            MoveToCenter(temp);

            // 计算总影响力
            totalInfluence += nodeTree[layer][i].influence;
            totalValid += nodeTree[layer][i].calcValidInfluence(nodeTree[0][0]);
            upslid();

            yield return new WaitForSeconds(3);
        }
        mMisSLid.setvalue(mGameManger.influenceSum, mGameManger.beliefNum);
        mBtnsC.buttonappear();
        if (layer == 4)
        {
            endpanel.GetComponent<Animator>().Play("endshow");
            if (mGameManger.beliefNum >= 1000000)
            {
                winshow.SetActive(true);
                loseshow.SetActive(false);
                bgm.Stop();
                winAudio.Play();
            }
            else
            {
                winshow.SetActive(false);
                loseshow.SetActive(true);
                bgm.Stop();
                loseAudio.Play();
            }
            ValidTxt.text = mGameManger.beliefrate.ToString();
            DisValidTxt.text = (100.0f-mGameManger.beliefrate).ToString();
            WronganswerTxt.text = SentenceTree.maxWeightNode().ToString();
        }
    }

    public void upslid()
    {
        mMisSLid.setvalue(totalInfluence, totalValid);
    }

    private void setWeiboPosition(GameObject weiboObj, int layer, int layerWight, int number)
    {
        // Each layer spreads across LineMaxWidth divided by layer+1 and sits three LineHeights
        // below the one before it, and odd-numbered cards drop one more LineHeight to stagger
        // neighbours. In layer 1 with four nodes, node 0 lands at (-37.5, -9) and node 1 at
        // (-12.5, -15).
        weiboObj.transform.localPosition = new Vector3((0.5f + number - layerWight / 2.0f) * LineMaxWidth / (layer + 1), (1.5f - 3 * layer - number % 2) * LineHeight);
    }

    private void setWeibo(GameObject weiboObj, string name, string content, string subtitle,
        int read, int nice, int logo, GameObject parent)
    {
        Weibo w = weiboObj.GetComponent<Weibo>();
        w.Name = name;
        // Content stays empty because the words go into the five separate slots.
        w.Content = string.Empty;
        w.Subtitle = subtitle;
        w.Read = read;
        w.Nice = nice;
        w.Logo = logo;
        w.parent = parent;
    }

    private void setLayer(GameObject weiboObj, int layer, int number)
    {
        Weibo w = weiboObj.GetComponent<Weibo>();
        w.layer = layer;
        w.number = number;
    }

    private void setWeiboContent(GameObject obj, int index, string str, bool red)
    {
        Weibo w = obj.GetComponent<Weibo>();
        w.setContent(index, str, red);
    }

    string AddColorTag(string str, string color)
    {
        return "<color=" + color + ">" + str + "</color>";
    }

    /// <summary>
    /// The parent's card is null for the root or for a parent that was never spawned, and in that
    /// case no line is drawn. Words whose index is in changeWordIndex relative to the root are
    /// highlighted. The card is positioned before drawLine because the line uses world positions.
    /// </summary>
    private GameObject UpdateNode(TreeNode node, int layer, int layerWight, int number)
    {
        GameObject nodeObj;
        if (weiboTree.TryGetValue(node, out nodeObj)) return nodeObj;
        // 若节点已存在，跳过创建

        GameObject p = null;
        if (node.parent != null) weiboTree.TryGetValue(node.parent, out p);
        // 获取该节点的父节点对应游戏对象，若不为null则加载父节点的位置信息等数据

        nodeObj = Instantiate(weibo);
        nodeObj.transform.parent = gameObject.transform;
        weiboTree.Add(node, nodeObj);
        // 初始化游戏对象与本地对象之间的连接

        setWeibo(nodeObj, node.author, string.Empty, node.subTitle, node.influence,
            node.likesCount(), node.sourceType, p);
        setLayer(nodeObj, layer, number);

        for (int i = 0; i < node.words.Count; i++)
        {
            string text = node.words[i].text;
            setWeiboContent(nodeObj, i + 1, text, node.changeWordIndex(nodeTree[0][0]).Contains(i));
        }
        
        setWeiboPosition(nodeObj, layer, layerWight, number);
        nodeObj.GetComponent<Weibo>().generateFace();
        nodeObj.GetComponent<Weibo>().drawLine();
        return nodeObj;
    }

    /// <summary>
    /// Called when a highlighted word is clicked; the node must already have a card, otherwise the
    /// dictionary indexer throws KeyNotFoundException.
    /// </summary>
    public void resetNode(int layer, int number, int wordIndex)
    {
        TreeNode node = nodeTree[layer][number];
        node.words[wordIndex] = nodeTree[0][0].words[wordIndex];        // 获取原始句子的单词
        Weibo w = weiboTree[node].GetComponent<Weibo>();
        w.updateContentText(wordIndex + 1, node.words[wordIndex].text);
    }

    /// <summary>
    /// GameManager builds the day's layer before it is shown, and the buttons stay hidden until
    /// updateWeiboTree brings them back.
    /// </summary>
    public void day1()
    {   
        mGameManger.day1tree();
        StartCoroutine(updateWeiboTree(1));
        mBtnsC.hideall();
    }
    public void day2()
    {
        mGameManger.day2tree();
        StartCoroutine(updateWeiboTree(2));
        mBtnsC.hideall();
    }
    public void day3()
    {
        mGameManger.day3tree();
        StartCoroutine(updateWeiboTree(3));
        mBtnsC.hideall();

    }
    public void day4()
    {
        mGameManger.day4tree();
        StartCoroutine(updateWeiboTree(4));
        mBtnsC.hideall();
    }

}
