/*
 * Fills a tab's content table with layouts. Awake caches ContentsTable and hides its existing
 * children. Start waits one frame, then runs SetHomeLayout. SetHomeLayout takes the common
 * category layouts from HomeDao and then the feature-tab layouts from FeatureTabDao. For each
 * layout it starts HomeSceneController's CreateTabLayout coroutine on the same UITable, passing
 * the data sources that match where the layout came from.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FeatureTabContainer : MonoBehaviour
{
    private static HomeSceneController _Instance;

    [SerializeField]
    private Transform contentsTable;

    private UITable contentsUiTable;

    /// <summary>
    /// Searches the scene for HomeSceneController on the first call and caches it in the static
    /// field, so later calls skip the search.
    /// </summary>
    public static HomeSceneController Singleton()
    {
        if (_Instance == null)
            _Instance = FindObjectOfType < HomeSceneController > ();

        return _Instance;
    }

    private void Awake()
    {
        this.contentsTable = this.transform.Find("ContentsTable").transform;
        // Every child already in the table starts hidden.
        foreach (Transform child in contentsTable)
            child.gameObject.SetActive(false);
        contentsUiTable = contentsTable.GetComponent<UITable>();
    }
    
    // Use this for initialization
    private void Start()
    {
        StartCoroutine(StartTask());
    }
    
    private IEnumerator StartTask()
    {
        // Waiting one frame moves the layout build to the frame after Start.
        yield return null;
        SetHomeLayout ();
    }

    public void SetHomeLayout ()
    {
        var homeLayoutFeatureList = FeatureTabDao.MHomeLayoutDao.GetDtoList ();
        var homeLayoutCommonFeatureList = HomeDao.MHomeLayoutDao.GetDtoListCommonCategoryList ();

        // Returns only when the common list is null and the feature list is null or empty. For
        // example, an empty but non-null common list with two feature layouts still builds both.
        if ( homeLayoutCommonFeatureList == null ) {
            if (homeLayoutFeatureList == null || homeLayoutFeatureList.Count == 0)
            {
                Debug.LogError("homeLayoutFeatureList is null");
                return;
            }
        }

        int layoutCount = 0;
        // Common layouts are started first, then the feature-tab layouts.
        if (homeLayoutCommonFeatureList != null && homeLayoutCommonFeatureList.Count > 0) {
            foreach ( var layout in homeLayoutCommonFeatureList ) {
                CreateLayout ( layout,true);
                layoutCount ++;
            }
        }

        foreach ( var layout in homeLayoutFeatureList ) {
            CreateLayout ( layout,false);
            layoutCount ++;
        }

        if (layoutCount <= 0)
            return;
    }

    private void CreateLayout(MHomeLayoutDto homeLayoutDto,bool commonLayout)
    {
        // Common layouts use HomeDao's sources and no scenario-choice source; feature-tab layouts
        // use FeatureTabDao's sources, including its scenario-choice banners.
        if (commonLayout) {
            StartCoroutine(
                HomeSceneController.Singleton().CreateTabLayout(
                    homeLayoutDto,
                    contentsUiTable,
                    HomeDao.MHomeLayoutBannerDao,
                    HomeDao.MAnnounceBannerDao,
                    HomeDao.MFeatureGroupDao,
                    HomeDao.MFeatureListDao,
                    null));
        }else{
            StartCoroutine(
                HomeSceneController.Singleton().CreateTabLayout(
                    homeLayoutDto,
                    contentsUiTable,
                    FeatureTabDao.MHomeLayoutBannerDao,
                    FeatureTabDao.MAnnounceBannerDao,
                    FeatureTabDao.MFeatureGroupDao,
                    FeatureTabDao.MFeatureListDao,
                    FeatureTabDao.MHomeScenarioChoiceBannerDao));
        }
    }

    // Update is called once per frame
    private void Update()
    {
    }
}
