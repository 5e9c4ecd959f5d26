/*
 * Runs a dance stage scene: it fills preload asset URLs from the GameManager stage indices, lays
 * out a shuffled carousel of pose buttons, plays a role animation for each pose clicked, then
 * stages a match and a result screen. Control moves through nested callbacks and DOTween
 * sequences: OnClickPos advances pose by pose until the last one, then StartMatch loops the
 * player's role and the opposite role through every pose, and ShowResult leads to ShowGameResult,
 * ShowScore and ShowRate. _listPoseBtn and _currentPose are shared by the carousel and the match
 * loop. ScrollToPose(0) in Init only has an effect if InitPreload has already filled _listPoseBtn,
 * because an empty list makes it return.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;
using DragonBones;
public class Level4CanvasController :  GameUICanvas{
    [Space]
    public MissionController _missionController;
	[Space]
	public Level4ViewController _viewController;	
	[Space]
	public ResPreloadKit _backdrop;
	public ResPreloadKit _floor;
	public ResPreloadKit _soundboxLeft;
	public ResPreloadKit _soundboxRight;
	public ResPreloadKit _lighting;
	public RectTransform _bench;
    public RectTransform _poseBtn;
	public RectTransform _btnChangeMusic;
    [Space]
    public GameObject _resultView;
    public RectTransform _resultLeft;
    public RectTransform _resultRight;
    public RectTransform _resultCountDown;
    public RectTransform _rate1;
    public RectTransform _rate2;
    public Transform _winAnim;
    [Space]
    public GameObject _searchTip;
    public AudioClip _practiceVOBallet;
	public AudioClip _practiceVOHiphop;
    public AudioClip _ratingEffect;
    public AudioClip _rateDoneEffect;
    public AudioClip _cheerEffect;
    public AudioClip _cheerInLoopEffect;
    /// <summary>
    /// Children of _poseBtn in shuffled order. This order sets both the carousel layout and the
    /// order the match loop plays poses in.
    /// </summary>
    private List<RectTransform> _listPoseBtn = new List<RectTransform>();
    /// <summary>
    /// Starts at -1 so the first ScrollToPose(0) is not skipped by the same-index check.
    /// </summary>
    private int _currentPose = -1;

    /// <summary>
    /// Track number that ChangeMusic plays next. It wraps back to 1 when it falls outside 1..6.
    /// </summary>
    private int _currentMusicIndex = 1;
	public override void Init(){
        base.Init();
		InitTool();
	}

    public void InitPreload(){
        // Each url is a format template and is overwritten in place with the formatted result,
        // which fills its placeholder with the stage index.
        _backdrop._asset.url = string.Format(_backdrop._asset.url, GameManager.Instance.StageBackdropIndex);
        _floor._asset.url = string.Format(_floor._asset.url, GameManager.Instance.StageFloorIndex);
        _soundboxLeft._asset.url = string.Format(_soundboxLeft._asset.url, GameManager.Instance.StageSoundboxIndex);
        _soundboxRight._asset.url = string.Format(_soundboxRight._asset.url, GameManager.Instance.StageSoundboxIndex);
        _lighting._asset.url = string.Format(_lighting._asset.url, GameManager.Instance.StageLightingIndex);

        _listPoseBtn.Clear();
        for(int i=0;i<_poseBtn.childCount;++i){
            RectTransform trans = _poseBtn.GetChild(i).GetComponent<RectTransform>();
            ResPreloadKit preload = trans.Find("Pose").GetComponent<ResPreloadKit>();
            preload._asset.url = string.Format(preload._asset.url, GameManager.Instance.Role.ToString());
            // The integer Random.Range excludes its maximum, so index falls in 0..Count and each
            // child lands at a random slot, which shuffles the list. For example, the third child
            // can go to slot 0, 1 or 2.
            int index = UnityEngine.Random.Range(0,_listPoseBtn.Count+1);
            _listPoseBtn.Insert(index, trans);
        }
    }
	private void InitTool(){
        ScrollToPose(0);
	}
    public void InitModel(CallbackType.CallbackV callback){
        _viewController.InitMain(callback);
	}
    // pose btn
    public void SetShowBench(bool isShow){
        // Slides the bench to y -352 when shown or -654 when hidden over 0.5s.
        _bench.DOAnchorPosY(isShow? -352: -654, 0.5f);
    }
    /// <summary>
    /// Returns without running callback when index is out of range or already selected, so a
    /// caller's callback never fires in those cases.
    /// </summary>
    private void ScrollToPose(int index, CallbackType.CallbackV callback=null){
        if(index < 0 || index >= _listPoseBtn.Count){
            return;
        }
        if(index == _currentPose){
            return;
        }
        _currentPose = index;

        // poseX records the centre x of the selected button, and posX is the running layout
        // cursor.
        float poseX = 0f;
        float posX = 0f;
        float space = 20f;

        Color colorEnabled = new Color(1f, 1f, 1f, 1f);
        Color colorDisable = new Color(0.4f, 0.4f, 0.4f, 1f);

        float animTime = 0.5f;

        Sequence sq = DOTween.Sequence();
        for(int i=0;i<_listPoseBtn.Count;++i){
            RectTransform trans = _listPoseBtn[i];

            // Each button's left half-width is added before its centre and its right half-width
            // plus space after it. Trace with 200-wide buttons where button 0 is selected: button
            // 0 sits at 0, the cursor moves to 120, button 1 at scale 0.6 centres at 180, and the
            // cursor then moves to 260.
            float scale = i == _currentPose? 1f: 0.6f;
            if(i > 0){
                posX += trans.sizeDelta.x*scale/2;
            }

            Color color = colorDisable;
            bool enableRaycast = false;
            if(_currentPose == i){
                poseX = posX;
                color = colorEnabled;
                enableRaycast = true;
            }
            // Only the selected button receives raycasts, so only it can be clicked.
            trans.GetComponent<Image>().raycastTarget = enableRaycast;
            sq.Join(trans.DOAnchorPos(new Vector2(posX, 0), animTime));
            sq.Join(trans.DOScale(new Vector3(scale, scale, 1f), animTime));
            sq.Join(trans.GetComponent<Image>().DOColor(color, animTime));
            sq.Join(trans.Find("Pose").GetComponent<Image>().DOColor(color, animTime));
            trans.GetComponent<KTButton>().SetScaleDefault(scale, scale);

            posX += (trans.sizeDelta.x*scale/2 + space);
        }
        // Shifts the whole container by -poseX so the selected button ends up at the container
        // origin.
        sq.Join(_poseBtn.DOAnchorPos(new Vector2(-poseX, 0), animTime));
        if(callback != null){
            sq.AppendCallback(()=>{callback.Invoke();});
        }
    }

	/// <summary>
	/// Blocks input, then plays the animation of the selected button. Its progress bar drains from
	/// full to empty over the duration PlayRoleAnimation returns. When the animation ends, it
	/// scrolls to the next pose and unblocks once that scroll finishes. After the last pose it
	/// hides the bench, waits 1s, plays the role's practice voice-over, waits its length and starts
	/// the match.
	/// </summary>
	public void OnClickPos(){
        ShowBlockView();
        RectTransform poseBtn = _listPoseBtn[_currentPose];

        Image poseProgress = poseBtn.Find("Progress").GetComponent<Image>();
        // The button's GameObject name is parsed as the pose animation index. int.Parse throws if
        // the name is not an integer.
        int poseIndex = int.Parse(poseBtn.gameObject.name);
        float time = _viewController.PlayRoleAnimation(GameManager.Instance.Role, poseIndex, ()=>{
            if(_currentPose+1 >= _listPoseBtn.Count) {
                AudioClip vo = null;
                if(GameManager.Instance.Role == GameManager.RoleType.Ballet)
                    vo = _practiceVOBallet;
                else
                    vo = _practiceVOHiphop;
                // The voice-over length is the wait time, so StartMatch begins only after the clip
                // has played.
                float voTime = vo.length;
                Sequence toMatch = DOTween.Sequence();
                toMatch.AppendCallback(()=>{
                    SetShowBench(false);
                });
                toMatch.AppendInterval(1);
                toMatch.AppendCallback(()=>{
                    AudioManager.Instance.PlaySoundEffect(vo, 1, 0);
                });
                toMatch.AppendInterval(voTime);
                toMatch.AppendCallback(()=>{
                    StartMatch();
                });
            }
            else{
                ScrollToPose(_currentPose+1, ()=>{
                    HideBlockView();
                });
            }
        });
        poseProgress.fillAmount = 1;
        poseProgress.DOFillAmount(0, time).SetEase(Ease.Linear);   
    }

    // pose anim
    private void LoopPlayAnimation(GameManager.RoleType roleType, int poseIndex, CallbackType.CallbackV callback){
        if(poseIndex >= _listPoseBtn.Count) {
            callback.Invoke();
            return;
        }

        _currentPose = poseIndex;
        if(_currentPose % 4 == 0){
            AudioManager.Instance.PlaySoundEffect(_cheerInLoopEffect, 1, 0);
        }
        // Uses the same name-to-index parse as OnClickPos, so the match replays the shuffled order
        // the player practised.
        int poseBtnIndex = int.Parse(_listPoseBtn[_currentPose].gameObject.name);
        _viewController.PlayRoleAnimation(roleType, poseBtnIndex, ()=>{
            LoopPlayAnimation(roleType, _currentPose+1, callback);}
        );
    }

    // search pk
    public void ShowSearchTip(string tip, float timeText, float timeShow, CallbackType.CallbackV callback=null){
        Sequence sq = DOTween.Sequence();
        sq.AppendInterval(0.3f);
        sq.AppendCallback(()=>{
            _searchTip.SetActive(true);
            _searchTip.transform.Find("Tip").GetComponent<Text>().text = string.Empty;
        });
        sq.AppendInterval(0.1f);
        sq.Append(_searchTip.transform.Find("Tip").GetComponent<Text>().DOText(tip, timeText));
        sq.AppendInterval(timeShow);
        sq.AppendCallback(()=>{
            _searchTip.SetActive(false);
            if(callback != null){
                callback();
            }
        }); 
    }

    // music pk
	public void StartMatch(){
        _viewController.ShowPracticeToMatchAudience(()=>{
            GameManager.RoleType roleType1 = GameManager.Instance.Role;
            GameManager.RoleType roleType2 = (GameManager.Instance.Role==GameManager.RoleType.Ballet)? GameManager.RoleType.Hiphop: GameManager.RoleType.Ballet;
            AudioManager.Instance.PlayBgMusic(string.Format("BgMusic/{0}/{1}", roleType1.ToString(), GameManager.Instance.StageMusicIndex), true, true);
            // Set one past the stage track so the first ChangeMusic plays the next one. For
            // example, stage track 3 makes the first click play 4.
            _currentMusicIndex = (GameManager.Instance.StageMusicIndex+1);
            _viewController.ShowMatchModel(roleType1);
            SetBtnChangeMusicShow(true);
            LoopPlayAnimation(roleType1, 0, ()=>{
                Sequence game = DOTween.Sequence();
                game.AppendInterval(1.5f);
                game.AppendCallback(()=>{
                    SetBtnChangeMusicShow(false);
                    ShowSearchTip("Searching for opponent…", 2, 3, ()=>{
                        ShowSearchTip("Opponent found.", 1, 2, null);
                    });

                    _viewController.ShowAudience(10f, ()=>{
                        if(roleType2 == GameManager.RoleType.Ballet) {
                            AudioManager.Instance.PlayBgMusic("BgMusic/Ballet/4", true, true);
                        }
                        else {
                            AudioManager.Instance.PlayBgMusic("BgMusic/Hiphop/2", true, true);
                        }
                        _viewController.ShowMatchModel(roleType2);
                        LoopPlayAnimation(roleType2, 0, ()=>{
                            Sequence toResult = DOTween.Sequence();
                            toResult.AppendInterval(1.5f);
                            toResult.AppendCallback(()=>{
                                ShowResult();
                            });
                        });
                    });
                });
            });
        });
    }

    /// <summary>
    /// Hiding only deactivates the button. Showing pops it from zero scale to one over 0.5s, then
    /// starts the endless pulse.
    /// </summary>
    private void SetBtnChangeMusicShow(bool isShow){
        _btnChangeMusic.gameObject.SetActive(isShow);
        if(!isShow) {
            return;
        }
        // Kills any running pulse first so tweens do not stack on repeated shows.
        _btnChangeMusic.DOKill();
        _btnChangeMusic.localScale = Vector3.zero;
        Sequence sq = DOTween.Sequence();
        sq.Append(_btnChangeMusic.DOScale(Vector3.one, 0.5f));
        sq.AppendCallback(()=>{
            ShowBtnChangeMusicAnim();
        });
    }
    private void ShowBtnChangeMusicAnim(){
        // Yoyos forever between the current scale and 1.2 on x and y. The target z is 0.
        _btnChangeMusic.DOScale(new Vector3(1.2f, 1.2f, 0f), 0.4f).SetLoops(-1, LoopType.Yoyo);
    }
    /// <summary>
    /// Worked case: with index 6 it plays track 6 and moves to 7, and the next click resets to
    /// track 1. Each click also restarts the pulse from scale one so the yoyo range stays the same.
    /// </summary>
    public void ChangeMusic(){
        if(_currentMusicIndex < 1 || _currentMusicIndex>6){
            _currentMusicIndex = 1;
        }
        string musicName = string.Format("BgMusic/{0}/{1}", GameManager.Instance.Role.ToString(), _currentMusicIndex);
        AudioManager.Instance.PlayBgMusic(musicName, true, true);
        _currentMusicIndex += 1;

        _btnChangeMusic.DOKill();
        _btnChangeMusic.localScale = Vector3.one;
        ShowBtnChangeMusicAnim();
    }

	// result pk
	public void ShowResult(){
        _viewController.ShowMatchToResultAudience(()=>{
            // Returns to the player's stage track for the result screen.
            AudioManager.Instance.PlayBgMusic(string.Format("BgMusic/{0}/{1}", GameManager.Instance.Role.ToString(), GameManager.Instance.StageMusicIndex), true, true);
            ShowGameResult();
        });
	}

    /// <summary>
    /// Ballet always takes the left panel and Hiphop the right, so "You" goes on the player's side.
    /// The player's first match (count 0) is always a loss, the second (count 1) always a win, and
    /// later matches use a coin flip. The sequence then shows the score titles, two MC lines, the
    /// countdown and scores, and the win or lose MC line. Beside that line it plays cheer and win
    /// effects and each role's result animation.
    /// </summary>
    private void ShowGameResult(){
        _resultView.SetActive(true);
        int playTimes = GameManager.Instance.Level4MatchTimes;
        RectTransform leftTitle = null;
        RectTransform rightTitle = null;
        // Random.Range(0, 2) yields 0 or 1, an even chance.
        bool isLeftWin = UnityEngine.Random.Range(0, 2) == 0? true: false;
        if(GameManager.Instance.Role == GameManager.RoleType.Ballet) {
            leftTitle = _resultLeft.Find("Title").Find("You").GetComponent<RectTransform>();
            rightTitle = _resultRight.Find("Title").Find("Name").GetComponent<RectTransform>();

            if(playTimes == 0) {
                isLeftWin = false;
            }
            else if(playTimes == 1){
                isLeftWin = true;
            }
        }
        else {
            leftTitle = _resultLeft.Find("Title").Find("Name").GetComponent<RectTransform>();
            rightTitle = _resultRight.Find("Title").Find("You").GetComponent<RectTransform>();

            if(playTimes == 0) {
                isLeftWin = true;
            }
            else if(playTimes == 1){
                isLeftWin = false;
            }

        }

        // The player wins when their side matches the winning side: left for Ballet, right for
        // Hiphop.
        bool isYouWin = (GameManager.Instance.Role == GameManager.RoleType.Ballet&&isLeftWin)
                        || (GameManager.Instance.Role == GameManager.RoleType.Hiphop&&!isLeftWin);
        UnityArmatureComponent winAnim1 = _winAnim.Find("1").GetComponent<UnityArmatureComponent>();
        UnityArmatureComponent winAnim2 = _winAnim.Find("2").GetComponent<UnityArmatureComponent>();
        _viewController.ShowResultModel();
        ShowScore(isLeftWin, leftTitle, rightTitle, ()=>{
            _viewController.PlayMCAnimation("after_pk_1", ()=>{
                _viewController.PlayMCAnimation("after_pk_2", ()=>{
                    ShowRate(isLeftWin, leftTitle, rightTitle, ()=>{
                        _viewController.PlayMCAnimation(isYouWin? "after_pk_7": "after_pk_6", ()=>{
                            // The count increases only after the final MC line, so the fixed
                            // outcome for the next match applies on the next visit.
                            GameManager.Instance.Level4MatchTimes = GameManager.Instance.Level4MatchTimes+1;
                            ShowBtnNext();
                        });
                        // Win anim
                        Sequence sq = DOTween.Sequence();
                        sq.AppendCallback(()=>{
                            AudioManager.Instance.PlaySoundEffect(_cheerEffect, 1, 0);
                            // Moves the win effect over the winner's side, x -5.5 for left and
                            // -1.1 for right.
                            _winAnim.localPosition = new Vector3(isLeftWin? -5.5f: -1.1f, -6.5f, 0f);
                            winAnim1.animation.Play("newAnimation", -1);
                        });
                        sq.AppendInterval(0.5f);
                        sq.AppendCallback(()=>{
                            winAnim2.animation.Play("newAnimation", -1);
                        });
                        // Ballet is the left role, so it gets isLeftWin and Hiphop gets the
                        // opposite.
                        _viewController.PlayRoleResultAnimation(GameManager.RoleType.Ballet, isLeftWin, ()=>{});
                        _viewController.PlayRoleResultAnimation(GameManager.RoleType.Hiphop, !isLeftWin, ()=>{});
                    });
                });
            });
        });
    }

    /// <summary>
    /// The digit child is found by its name. It appears at 3x scale, shrinks to 0.5x over time,
    /// then fades to 0.4 alpha over another time, and is finally hidden and reset to scale one and
    /// white. At 0.85s each step lasts 1.7s, so it overlaps the next digit, which starts 1s later.
    /// </summary>
    private void PlayCountDown(int countIndex, float time){
        RectTransform count = _resultCountDown.Find(string.Format("{0}", countIndex)).GetComponent<RectTransform>();
        Image countImage = count.GetComponent<Image>();
        Sequence sq = DOTween.Sequence();
        sq.AppendCallback(()=>{
            count.localScale = new Vector3(3f, 3f, 1f);
            countImage.enabled = true;
        });
        sq.Append(count.DOScale(new Vector3(0.5f, 0.5f, 1), time));
        sq.Append(countImage.DOFade(0.4f, time));
        sq.AppendCallback(()=>{
            countImage.enabled = false;
            count.localScale = Vector3.one;
            countImage.color = Color.white;
        });
    }

    private void ShowScore(bool isLeftWin, RectTransform leftTitle, RectTransform rightTitle, CallbackType.CallbackV callback){
        leftTitle.gameObject.SetActive(true);
        rightTitle.gameObject.SetActive(true);
        // _rate1 is placed over the winner's panel and _rate2 over the loser's.
        Vector2 posLeft = new Vector2(-189, 262);
        Vector2 posRight = new Vector2(92, 262);
        _rate1.anchoredPosition = isLeftWin? posLeft: posRight;
        _rate2.anchoredPosition = isLeftWin? posRight: posLeft;
        
        Sequence sq = DOTween.Sequence();
        sq.Append(_resultLeft.DOAnchorPosX(-140, 0.5f).SetEase(Ease.InSine));
        sq.Join(_resultRight.DOAnchorPosX(140, 0.5f).SetEase(Ease.InSine));
        // From() makes the titles slide in from x ±500 to their current positions. At 0.9s this is
        // the longest tween, so the callback fires after it.
        sq.Join(leftTitle.DOAnchorPosX(-500, 0.9f).From().SetEase(Ease.InSine));
        sq.Join(rightTitle.DOAnchorPosX(500, 0.9f).From().SetEase(Ease.InSine));
        sq.AppendCallback(()=>{
            callback();
        });
    }

    private void ShowRate(bool isLeftWin, RectTransform leftTitle, RectTransform rightTitle, CallbackType.CallbackV callback){
        Text leftScore = _resultLeft.Find("Frame").Find("Text").GetComponent<Text>();
        Text rightScore = _resultRight.Find("Frame").Find("Text").GetComponent<Text>();

        // The integer Random.Range excludes its maximum, so the loser scores 6000–8000 and the
        // winner 8000–10000. The winner is therefore never below the loser, and both can tie at
        // 8000.
        float score1 = UnityEngine.Random.Range(6000, 8001);
        float score2 = UnityEngine.Random.Range(8000, 10001);
        float leftScoreValue = isLeftWin? score2 : score1;
        float rightScoreValue = isLeftWin? score1 : score2;
        // The number of bars lit is the thousands digit, for example 9120 gives 9 bars, so the Bar
        // object needs at least 10 children.
        int leftLines = (int)(leftScoreValue/1000);
        int rightLines = (int)(rightScoreValue/1000);
        Sequence sq = DOTween.Sequence();
        sq.AppendCallback(()=>{
            _viewController.PlayMCAnimation("after_pk_three", null);
            PlayCountDown(3, 0.85f);
        });
        sq.AppendInterval(1);
        sq.AppendCallback(()=>{
            _viewController.PlayMCAnimation("after_pk_two", null);
            PlayCountDown(2, 0.85f);
        });
        sq.AppendInterval(1);
        sq.AppendCallback(()=>{
            _viewController.PlayMCAnimation("after_pk_one", null);
            PlayCountDown(1, 0.85f);
        });
        sq.AppendInterval(1);
        sq.AppendCallback(()=>{
            AudioManager.Instance.PlaySoundEffect(_ratingEffect, 1, 0);
        });
        // When the 3s count-up starts, the bars fade in one after another over 3/lines seconds
        // each, so the bar fill ends with the text. With 9 bars each takes about 0.33s.
        sq.Append(leftScore.DOText(string.Format("{0}", leftScoreValue), 3).OnStart(()=>{
            float perTime = 3.0f/leftLines;
            Sequence leftSQ = DOTween.Sequence();
            Transform barTrans = _resultLeft.Find("Bar");
            for(int i=0;i<leftLines;++i){
                Image bar = barTrans.GetChild(i).GetComponent<Image>();
                bar.enabled = true;
                bar.color = Color.clear;
                leftSQ.Append(bar.DOColor(Color.white, perTime));
            }
        }));
        sq.Join(rightScore.DOText(string.Format("{0}", rightScoreValue), 3).OnStart(()=>{
            float perTime = 3.0f/rightLines;
            Sequence rightSQ = DOTween.Sequence();
            Transform barTrans = _resultRight.Find("Bar");
            for(int i=0;i<rightLines;++i){
                Image bar = barTrans.GetChild(i).GetComponent<Image>();
                bar.enabled = true;
                bar.color = Color.clear;
                rightSQ.Append(bar.DOColor(Color.white, perTime));
            }
        }));
        sq.AppendCallback(()=>{
            AudioManager.Instance.PlaySoundEffect(_rateDoneEffect, 1, 0);
        });
        // The rating badges are switched on as they start and shrink from 3x to their set scale
        // together.
        sq.Append(_rate1.DOScale(3, 0.5f).From().OnStart(()=>{
            _rate1.GetComponent<Image>().enabled = true;
        }));
        sq.Join(_rate2.DOScale(3, 0.5f).From().OnStart(()=>{
            _rate2.GetComponent<Image>().enabled = true;
        }));
        sq.AppendInterval(1);
        // The callback runs after a final 1s pause.
        sq.AppendCallback(()=>{
            callback.Invoke();
        });
    }

}
