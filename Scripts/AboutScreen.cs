using UnityEngine;

/// <summary> Controls the about screen display </summary>
public class AboutScreen : MenuScreen
{
    public UILabel m_sectionLabel;              // new credit section label
    public GameObject m_creditsItem;     // prefab to instantiate
    public UILabel m_copyrightLabel;            // copyright for our product
    public UITexture m_dcLogo;                  // dc logo
    public UITexture m_marvelLogo;              // marvel logo
    public UILabel m_versionLabel;              // app version string

    private XMLNodeList m_nodes;                // credits read in from the xml file
    private int m_iCurrentNode;                 // index of xml node currently processing
    private CreditItem m_current;               // current credit item
    private float m_fNextCreditTime = -1f;      // time at which we want to close the current credit

    void Start()
    {
        // set the version string
        m_versionLabel.text = "Version " + BundleInfo.Version() + " (" + PlayerIdentifier.GetMyIdentifier() + ")";
        TextAsset creditsAsset;
        // show the appropriate pieces
        if (Utils.CurrentProperty == FigureInfo.UniverseType.MARVEL)
        {
            NGUITools.SetActive(m_dcLogo.gameObject, false);
            creditsAsset = Resources.Load("Strings/credits_marvel", typeof(TextAsset)) as TextAsset;
            m_copyrightLabel.text = Localizer.GetString("copyright", 21).GetCurrentLocalization();
        }
        else
        {
            NGUITools.SetActive(m_marvelLogo.gameObject, false);
            creditsAsset = Resources.Load("Strings/credits_dc", typeof(TextAsset)) as TextAsset;
            m_copyrightLabel.text = Localizer.GetString("copyright", 11).GetCurrentLocalization();
        }

        // get all of the credits
        XMLParser xmlParser = new XMLParser();
        XMLNode node = xmlParser.Parse(creditsAsset.text);
        // Each "title" under the first "data" node is one credit entry, shown in document order.
        m_nodes = node.GetNodeList("data>0>title");

        m_iCurrentNode = 0;
        ShowNextCredit();       // gets the show rolling
    }

    void Update()
    {
        // go on to the next credit
        if (m_fNextCreditTime > -1f && Time.time >= m_fNextCreditTime)
            CloseCurrentCredit();
    }

    /// <summary> destroys current credit display and get's the next one going </summary>
    private void CloseCurrentCredit()
    {
        ShowNextCredit();
    }

    /// <summary> instantiates a new credit display </summary>
    public void ShowNextCredit()
    {
        // One credit item is created and then reused, with each new entry overwriting its content.
        if (m_current == null)
            m_current = NGUITools.AddChild(gameObject, m_creditsItem).GetComponent<CreditItem>();

        // set the info from the nodes
        XMLNode node = (XMLNode)m_nodes[m_iCurrentNode];
        m_current.SetInfo(node);

        // get the new one going
        m_current.transform.localPosition = new Vector3(500f, m_sectionLabel.transform.localPosition.y - 100f, -1f);

        //if this new title changes the section we are in, update it
        if (node.ContainsKey("@section"))
            m_sectionLabel.text = node.GetValue("@section");

        m_iCurrentNode++;
        // After the last entry the index wraps to 0 so the credits loop, and the final entry stays
        // up 10 seconds instead of 3.
        if (m_iCurrentNode >= m_nodes.Count)
        {
            m_iCurrentNode = 0;
            m_fNextCreditTime = Time.time + 10.0f;          // let the team name and logo linger
        }
        else
            m_fNextCreditTime = Time.time + 3f;         // let the current one stay out a bit
    }

    /// <summary> Back to the options </summary>
    public override void Back()
    {
        Menu.PlayMenuButtonSound();
        Menu.OpenOptions(true);
    }
}
