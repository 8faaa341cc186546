/*
 * Watches the main search scroll view and raises OnScrollDown when the user keeps the list pulled
 * to its bottom, so a listener can load more. _moreStat gates this: a drag from none arms it,
 * frames spent at the bottom are counted, and the event fires once as the state moves to apiStart.
 * The listener reports back through CallBackedScrollDown, and the next drag finish, or any search
 * completion or error, returns the state to none.
 */
using UnityEngine;

namespace SearchTop {
    public class MainScrollObserver : MonoBehaviour {

        public delegate void ScrollEventHandler();
        public event ScrollEventHandler OnScrollDown;

        private static MainScrollObserver _Instance;
        [SerializeField]
        private UIScrollBar _Scrollbar;
        [SerializeField]
        private UIScrollView _ScrollView;

        private APISTAT _moreStat {
            get { return m_moreStart; }
            set {
                //APIを呼ぶ→表示終了してからスタートするので、
                //呼び出し回数を数え、回避する。
                if (value == APISTAT.none) {
                    _dragvalueCount = 0;
                }
                m_moreStart = value;
            }
        }
        private APISTAT m_moreStart;

        private int _dragvalueCount;

        /// <summary>
        /// Returns the instance set in Awake, or looks one up in the scene if none is cached yet.
        /// </summary>
        public static MainScrollObserver Singleton() {
            if (_Instance == null) {
                _Instance = FindObjectOfType<MainScrollObserver>();
            }
            return _Instance;
        }

        private void Awake() {
            _Instance = this;
        }

        private void Start() {
            SearchTopSceneController.Singleton().OnSearchComplete += MainScrollObserver_OnSearchComplete;
            SearchTopSceneController.Singleton().OnSearchError += MainScrollObserver_OnSearchComplete; ;
            _ScrollView.onDragStarted += OnDragStarged;
            _ScrollView.onDragFinished += onDragFinished;
            _ScrollView.onStoppedMoving += onStoppedMoving;
        }

        private void MainScrollObserver_OnSearchComplete() {
            _moreStat = APISTAT.none;
            _dragvalueCount = 0;
        }

        private void OnDragStarged() {
            if (_moreStat != APISTAT.none) return;
            _moreStat = APISTAT.dragStart;
        }
        private void onDragFinished() {
            if (_moreStat == APISTAT.displayFinish) _moreStat = APISTAT.none;
        }
        private void onStoppedMoving() {

        }

        private void Update() {
            // IsBottomSpring is only ever set to true here, on each frame the scrollbar is at its
            // end.
            if(_Scrollbar.value >= 1) HomeSceneController.Singleton().IsBottomSpring = true;

            if (_moreStat == APISTAT.dragStart && _Scrollbar.value >= 1) {
                _dragvalueCount++;
            }

            // Counted frames need not be consecutive. The eleventh counted frame fires the event,
            // and apiStart then blocks counting until the state is back at none.
            if (_moreStat == APISTAT.dragStart && _dragvalueCount > 10) {
                BroadCastScrollDown();
            }
        }

        private void BroadCastScrollDown() {
            _moreStat = APISTAT.apiStart;
            if (OnScrollDown != null) {
                OnScrollDown();
            }
        }

        public void CallBackedScrollDown() {
            _moreStat = APISTAT.displayFinish;
        }
    }
}
