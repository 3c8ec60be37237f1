/*
 * Displays one post as a sprite card: author, subtitle, five word slots laid out as text, animated
 * read and like counters, a skin chosen by Logo, random faces and a line to its parent card.
 * WeiboTree fills a card by setting the properties and then calling setContent once per word, and
 * each call lays out all five slots again. Highlighted words get a collider and a TextCallback.
 * Clicking one spends a modify count from GameManager and asks the parent WeiboTree to restore the
 * word, which comes back through updateContentText.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Weibo : MonoBehaviour
{
    public GameObject TextName;
    public GameObject TextContent;
    public GameObject TextSubtitle;
    public GameObject TextRead;
    public GameObject TextNice;

    public GameObject TextContent1;
    public GameObject TextContent2;
    public GameObject TextContent3;
    public GameObject TextContent4;
    public GameObject TextContent5;

    public GameObject SpriteOutline;
    public GameObject SpriteLogo;

    [SerializeField]
    public MsgBox [] boxResource;

    [SerializeField]
    public GameObject[] faces;

    private int _read;
    private int _nice;

    public Vector3 origin = new Vector3(-1.6f, 0.3f, -1f);
    public float LineHeight = 0.35f;
    public float LineWidth = 2.5f;

    public GameObject Line;

    private GameObject drawedLine;

    public GameObject parent;

    private int face;
    public int faceNum = 5;

    #region property
    public string Name
    {
        get { return TextName.GetComponent<TextMesh>().text; }
        set { TextName.GetComponent<TextMesh>().text = value; }
    }

    public string Content
    {
        get { return TextContent.GetComponent<TextMesh>().text; }
        set { TextContent.GetComponent<TextMesh>().text = value; }
    }

    public string Subtitle
    {
        get { return TextSubtitle.GetComponent<TextMesh>().text; }
        set { TextSubtitle.GetComponent<TextMesh>().text = value; }
    }

    /// <summary>
    /// Setting starts a counting animation from the previous value up to the new one.
    /// </summary>
    public int Read
    {
        get { return _read; }
        set {
            int s = _read;
            _read = value;
            StartCoroutine(ReadNumUp(s));
        }
    }

    public int layer { get; set; }
    public int number { get; set; }

    /// <summary>
    /// Setting restarts the like animation from zero rather than from the old value.
    /// </summary>
    public int Nice
    {
        get { return _nice; }
        set {
            _nice = value;
            StartCoroutine(NiceNumUp());
        }
    }

    private int _logo = 2;

    /// <summary>
    /// Values outside 0 to 7 are ignored and the current skin stays; the default 2 is not drawn
    /// until the setter runs.
    /// </summary>
    public int Logo
    {
        get { return _logo; }
        set {
            if (value >= 0 && value <8)
            {
                _logo = value;
                setSprite(boxResource[_logo]);
            }

        }
    }

    #endregion

    private void setSprite(MsgBox res)
    {
        SpriteOutline.GetComponent<SpriteRenderer>().sprite = res.Outline;
        SpriteLogo.GetComponent<SpriteRenderer>().sprite = res.Logo;
        GetComponent<SpriteRenderer>().sprite = res.Back;
    }

    private void setString(GameObject obj, string str)
    {
        obj.GetComponent<TextMesh>().text = str;
    }

    private float getWidth(GameObject obj)
    {
        return obj.GetComponent<Renderer>().bounds.size.x;
    }

    private float getHeight(GameObject obj)
    {
        return obj.GetComponent<Renderer>().bounds.size.y;
    }

    /// <summary>
    /// Sizes the click box to five times the rendered bounds, with its top-left corner at the pivot
    /// so it extends right and down; bounds 0.4 by 0.2 give size (2, 1) and offset (1, -0.5).
    /// </summary>
    private void setCollider(GameObject obj)
    {
        float w = getWidth(obj);
        float h = getHeight(obj);

        BoxCollider2D boc = obj.GetComponent<BoxCollider2D>();
        boc.size = new Vector2(w * 5, h * 5);
        boc.offset = new Vector2(w * 5 / 2, -h * 5 / 2);
    }

    /// <summary>
    /// The callback receives the slot index it was registered with. Indexes outside 1 to 5 do
    /// nothing, and nothing happens when no modify count is left. Hovering the word also enlarges
    /// the whole card through OnMouseEnter.
    /// </summary>
    private void setCallback(GameObject obj, int index)
    {
        TextCallback tc = obj.AddComponent<TextCallback>();
        tc.regiestCallback((int i) =>
        {
            if (i < 1 || i > 5) return;
            // 消耗弹药
            if (GameManager.instance.remainModifyCount > 0) {
                GameManager.instance.remainModifyCount--;
                WeiboTree wt = this.transform.parent.GetComponent<WeiboTree>();
                wt.resetNode(this.layer, this.number, i - 1);    // - 1用来 从显示index变为基层数组的index
                wt.upslid();
            }

        }, index);
        tc.enter += OnMouseEnter;
    }

    private GameObject getContent(int index)
    {
        GameObject obj;
        switch (index)
        {
            case 1: obj = TextContent1; break;
            case 2: obj = TextContent2; break;
            case 3: obj = TextContent3; break;
            case 4: obj = TextContent4; break;
            case 5: obj = TextContent5; break;
            default: obj = null; break;
        }
        return obj;
    }

    /// <summary>
    /// Each face is a random pick from the first five prefabs in faces, placed between -2.5 and 2.5
    /// across and between -1 and -2 below the card's pivot.
    /// </summary>
    public void generateFace()
    {
        for (int j = 0; j < faceNum; j++)
        {
            GameObject f = Instantiate(faces[Random.Range(0, 5)], gameObject.transform);
            f.transform.localPosition = new Vector3(Random.Range(-2.5f, 2.5f), Random.Range(-1, -2f), -0.5f);
        }
    }

    /// <summary>
    /// Restores a slot after a click: it replaces the text, lays out the line again, then disables
    /// the collider and clears the callback so the word cannot be clicked twice. Unknown indexes
    /// are ignored.
    /// </summary>
    public void updateContentText(int index, string str)
    {

        GameObject obj = getContent(index);
        if (obj != null) {
            obj.GetComponent<TextMesh>().text = str;
            Collider2D collider = obj.GetComponent<Collider2D>();
            updateContentFormat();
            if (collider != null)
                collider.enabled = false;
            TextCallback tc = obj.GetComponent<TextCallback>();
            if (tc != null) tc.clearCallback();
        }

    }

    /// <summary>
    /// index must be 1 to 5, because getContent returns null otherwise. Red words are wrapped in a
    /// rich-text color tag, given a collider sized to the new text and registered for clicks.
    /// </summary>
    public void setContent(int index, string str, bool red)
    {
        GameObject obj = getContent(index);
        if (red) 
        {
            setString(obj, AddColorTag(str, "red"));
            setCollider(obj);
            setCallback(obj, index);
        }
        else setString(obj, str);
        updateContentFormat();
    }

    /// <summary>
    /// Slot 1 sits at origin and slot 3 starts a second line one LineHeight lower. Slots 2, 4 and 5
    /// follow the previous slot: its world width is divided by its world scale and by 5 to get a
    /// local offset, so a slot at x -1.6 with width 1 and scale 1 puts the next one at -1.4. The
    /// order 1 to 5 matters because each slot reads the position just set for the one before it.
    /// </summary>
    private void updateContentFormat()
    {
        for (int i = 1; i < 6; i++)
        {
            GameObject obj = getContent(i);
            Vector3 pos = origin;
            if (i == 1) { }
            else if (i == 3) { pos.x = origin.x; pos.y = origin.y - LineHeight; }
            else {
                GameObject preobj = getContent(i - 1);
                pos.x = preobj.transform.localPosition.x + getWidth(preobj) / preobj.transform.lossyScale.x / 5;
                pos.y = preobj.transform.localPosition.y;
            }
            obj.transform.localPosition = pos;
        }
    }

    public void OnTextClick()
    {
        print("Clicked");
    }

    /// <summary>
    /// step is about one hundredth of the increase, at least 1, and each pass adds another random 0
    /// to step-1, so the count takes at most about 100 ticks of 0.1 seconds; from 0 to 250 the step
    /// is 2. The exact value is written at the end because the loop can stop short of it or jump
    /// past it.
    /// </summary>
    IEnumerator ReadNumUp(int start)
    {
        int step = (_read - start) / 100;
        step = step == 0 ? step += 1 : step;
        for (int i = start; i < _read; i += step) {
            i += Random.Range(0, step);
            TextRead.GetComponent<TextMesh>().text = i.ToString();
            yield return new WaitForSeconds(0.1f);
        }
        TextRead.GetComponent<TextMesh>().text = _read.ToString();
    }

    /// <summary>
    /// Each tick adds about one hundredth of the total plus a random 0 to 49, and the exact total
    /// is shown at the end.
    /// </summary>
    IEnumerator NiceNumUp()
    {
        int step = _nice / 100;
        for (int i = 0; i < _nice; i += step)
        {
            i += Random.Range(0, 50);
            TextNice.GetComponent<TextMesh>().text = i.ToString();
            yield return new WaitForSeconds(0.1f);
        }
        TextNice.GetComponent<TextMesh>().text = _nice.ToString();
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    [System.Serializable]
    public class MsgBox
    {
        public Sprite Logo;
        public Sprite Back;
        public Sprite Outline;
    }

    string AddColorTag(string str, string color)
    {
        return "<color=" + color + ">" + str + "</color>";
    }

    public void drawLine() { drawLineHelper(); }

    /// <summary>
    /// Root cards have no parent and get no line. The line is parented to the tree object so it
    /// moves with the cards when the tree is dragged. Its endpoints are world positions taken at
    /// call time, so the card must already be placed.
    /// </summary>
    private void drawLineHelper()
    {
        if (parent == null) return;
        drawedLine = GameObject.Instantiate(Line);
        drawedLine.transform.parent = gameObject.transform.parent;
        LineRenderer lr = drawedLine.GetComponent<LineRenderer>();
        lr.SetPositions(new Vector3[] { getPosition(gameObject), getPosition(parent) });
    }

    // 画折线
    private void drawBrokenLine()
    {
        if (parent == null) return;
        Vector3 start = getPosition(parent);
        Vector3 end = getPosition(gameObject);
        drawedLine = GameObject.Instantiate(Line);
        drawedLine.transform.parent = gameObject.transform.parent;
        LineRenderer lr = drawedLine.GetComponent<LineRenderer>();
        Vector3[] pos = getBrokenLine(start, end, 0.2f, 5);
        lr.positionCount = pos.Length;
        lr.SetPositions(pos);
    }

    /// <summary>
    /// Builds a right-angled path: vertically to the midway height, across to end's x, then on to
    /// end; (0, 0) to (4, -6) gives (0, 0), (0, -3), (4, -3), (4, -6), with z 0 at both bends.
    /// </summary>
    private Vector3[] getBrokenLine(Vector3 start, Vector3 end, float radius, int segment)
    {
        Vector3[] pos = new Vector3[4];
        float dy = end.y - start.y;
        float my = dy / 2;
        Vector3 midFirst = new Vector3(start.x, start.y + my);
        Vector3 midLast = new Vector3(end.x, end.y - my);
        pos[0] = start;
        pos[1] = midFirst;
        pos[2] = midLast;
        pos[3] = end;
        return pos;

    }

    private Vector3 getPosition(GameObject obj)
    {
        return obj.transform.position;
    }

    /// <summary>
    /// Unity calls this when the pointer enters the card's collider, and word slots call it through
    /// TextCallback's enter event; OnMouseExit restores scale 1.
    /// </summary>
    public void OnMouseEnter()
    {
        transform.localScale = new Vector3(3, 3, 1);
    }

    public void OnMouseExit()
    {
        transform.localScale = new Vector3(1, 1, 1);
    }

    public void OnMouseDown()
    {
    }
}
