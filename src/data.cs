using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq.Expressions;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

 [ExecuteInEditMode]
public class Data : MonoBehaviour {

    public const int random_difficulty = 4;

    [HideInInspector]
    public bool FromVideoReward;

    [PreselectPan]
    public GameObject Pan_noVideo;
    [PreselectPan]
    public GameObject Locked;
    [PreselectPan]
    public GameObject Pan_noMoney;
    [PreselectPan]
    public GameObject Pan_ingameGoodJob;
    [PreselectPan]
    public GameObject Quit;

    [PreselectPan("home")]
    public GameObject Home;

    public Sprite[] coins_sprites;
    public Color[] coins_colors;


    [Header("preferences")]

    public PlayerPreference currentDifficulty;
    public PlayerPreferenceArrayIntPackaged currentPack;
    public PlayerPreferenceArray2DIntPackaged currentLevel;
    public PlayerPreferenceArray2DIntPackaged CountLevelDone;
    public PlayerPreferenceArrayIntPackaged CountLevelDoneDifficulty;
    public PlayerPreferenceArray3DBoolPackaged LevelDone;
    public PlayerPreferenceArray2DBool PackBought;
    public PlayerPreferenceString savedGame;
    public PlayerPreferenceTransaction Money;
    public PlayerPreference numberMix;
    public PlayerPreference seedMix;

    public PlayerPreference achievment_quest_index;
    public PlayerPreference achievment_quest_start;
    public PlayerPreference achievment_quest_goal;
    public PlayerPreferenceArrayIntPackaged achievment_Rang;
    public PlayerPreference achi_count_total_games;
    public PlayerPreference achi_count_total_hint;
    public PlayerPreference achi_count_total_coins;
    public PlayerPreference achi_count_total_levels_without_hint;
    public PlayerPreference achi_count_total_levels_time;

    public GameObject[] signin_; 
    public GameObject[] signout_;

    public RefAudioClip sfx_money;
    public PlayerPreferenceBool fst;

    [HideInInspector]
    public string[] strlevels;
    public int[] nbr_packs;

    public PlayerPreferenceFloat soundVolume;
    public PlayerPreferenceFloat soundMusic;

    public PlayerPreferenceDateTime lastHint;
    [Header("controllers")]
    public Game game;
    [Header("UI")]
    public GameObject ingame;
    public GameObject levelSelector;
    public GameObject packSelector;
    public GameObject home;
    public GameObject pause;
    public GameObject goodjob;

    static Data I_;

    [achievment]
    public string achi_finish_pack; 

    public void feedbackLocked() {
        Locked.SetActive(true);
    }
    public void feedbackNoMoney() {
        Pan_noMoney.SetActive(true);
    }
    public void QuitToHome() {
        StartCoroutine(QuitToHomeIE());
    }
    IEnumerator QuitToHomeIE() {
        Quit.SetActive(false);
        yield return 1;
        Home.SetActive(true);
    }
    public int prices(int pack) {
        int[] r = new int[]
        { 10, 50, 150, 250, 500, 1000, 1500, 2500, 5000, 10000
        , 50 * 1000
        ,100 * 1000
        ,250 * 1000};
        return r[pack/2];
    }
    void signin(bool ok)
    {
        foreach (GameObject g in signin_)
            g.SetActive(ok);
        foreach (GameObject g in signout_)
            g.SetActive(!ok);
    }
    void stopLoop()
    {
        SoundEventManager.I.StopLoop(sfx_money, -1);
    }
    void Start() {
        I.Money.onchange += (int v) => {
            SoundEventManager.I.PlayLoop(sfx_money);
            Invoke("stopLoop", 2);
        };
#if UNITY_ANDROID
        if (!AndroidPlugin.Core.IsAmazon())
        {
            AndroidPlugin.CollectionEventManager.eventGameServices_onSignInSucceeded += () =>
            {
                signin(true);
            };
            AndroidPlugin.CollectionEventManager.eventGameServices_onSignInFailed += () =>
            {
                signin(false);
            };
            AndroidPlugin.CollectionEventManager.eventGameServices_onSignInCanceled += () =>
            {
                signin(false);
            };
            signin(AndroidPlugin.GameServices.isSignedIn());
            if (!fst.val)
            {
                fst.val = true;
                AndroidPlugin.GameServices.signIn();
            }
        }
#endif
    }
    int MoneyGagnee(int d,int pack,int level) {
        return Mathf.RoundToInt( Mathf.Sqrt((1 + level) * (pack + 1) * (d + 1)) );
    }
    public void NextLevel() {
            int d = currentDifficulty.val;
            Debug.Log( "next level <"+currentLevel[d, currentPack[d]] );
            currentLevel[d, currentPack[d]]= currentLevel[d, currentPack[d]] + 1;
            Debug.Log("next level >" + currentLevel[d, currentPack[d]]);
    }

    public int countLevels {
        get {
            return strlevels.Length;
        }
    }
    public int indexLevel(int difficulty,int pack,int level) {
        if (difficulty == random_difficulty) {
            int index = ((pack * 11 + level * 7) * 10 + numberMix.val) ;
            index *= 331 + seedMix.val;
            index %= strlevels.Length;
            return index;
        }
        while (difficulty > 0) {
            difficulty--;
            pack += nbr_packs[difficulty];
        }
        return pack*100+level;
    }

    // == static ==============================================================
    public static Data I {
        get { if (!I_) I_ = FindObjectOfType<Data>(); return I_; }
    }
    public int mixPrice { get {
                int m = numberMix.val;
                return (m + 1) * (m + 2) * 5;
            } }
    public bool levelDone(int difficulty,int pack,int level) {
        return LevelDone[difficulty,pack,level];
    }
    public bool levelLocked(int difficulty, int pack, int level) {
        return level != 0 && !packFstToBuy(difficulty,pack) && !levelDone(difficulty, pack, level - 1);
    }
    public bool packLocked(int difficulty, int pack) {
        return (difficulty == random_difficulty && numberMix.val == 0) || 
                    (difficulty != random_difficulty && 
                    (pack % 2) == 1 && 
                    !levelDone(difficulty, pack - 1, 99));
    }
    public bool packFstToBuy(int difficulty, int pack) {
        return (difficulty == 3 || pack > 0) && (pack % 2) == 0 && difficulty != random_difficulty;
    }
    public bool packToBuy(int difficulty,int pack) {
        return !PackBought[difficulty, pack] && packFstToBuy(difficulty,pack);
    }
    public void packBuy(int difficulty,int pack) {
        PluginScript.Instance.track("BuyPack/"+ difficulty.ToString("D2")+"-"+ pack.ToString("D3"));
        PackBought[difficulty, pack] = true;
    }

    public void LoadLevel(int level, int pack,int difficulty) {
        CommonAnalytics.TrackNewGame(game);
        currentDifficulty.val = difficulty;
        currentPack[difficulty] = pack;
        currentLevel[difficulty,pack] = level;
        game.enabled = true;
        game.loadlevel(difficulty,pack,level);
        ingame.SetActive(true);
        levelSelector.SetActive(false);
    }
    public void LoadPack(int pack) {
        currentPack[currentDifficulty.val] = pack;
        levelSelector.SetActive(true);
        packSelector.SetActive(false);
    }
    public void LevelSelector2PackSelector() {
        levelSelector.SetActive(false);
        packSelector.SetActive(true);
    }
    public void inGame2LevelSelector() {
        CommonAnalytics.TrackPauseHome(game);
        ingame.SetActive(false);
        pause.SetActive(false);
        levelSelector.SetActive(true);
        openForm(); 
    }
    public void Mix() {
        PluginScript.Instance.track("MixLevels/" + numberMix.val);
        string o = savedGame.val;
        if (!string.IsNullOrEmpty(o)) {
            string[] ss = o.Split('|');
            List<int> values = new List<string>(ss[0].Split(';')).ConvertAll<int>((string x) => int.Parse(x.Trim()));
            if (values[0] == random_difficulty)
                savedGame.val = string.Empty;
        }
        Money.val -= mixPrice;
        numberMix.val++;
        seedMix.val += 103;
        CountLevelDoneDifficulty[random_difficulty] = 0;
        for (int pack = 0; pack < nbr_packs[random_difficulty]; pack++) {
            CountLevelDone[random_difficulty, pack] = 0;
            for (int level = 0; level < 100; level++) {
                LevelDone[random_difficulty, pack, level] = false;
            }
        }
    }
    void openForm() {
    }

    public void Home2PackSelector() {
        home.SetActive(false);
        packSelector.SetActive(true);
    }
    public void PackSelector2Home() {
        home.SetActive(true);
        packSelector.SetActive(false);
    }
    string bool2string(bool b) {
        return b ? "Oui" : "Non";
    }

    // ------------------------------------------------------------------------
    public Text goodJobMoneyIncr;

    bool thisSessionAsk = false;
    public GameObject ask4Rate;
    public GameObject ask4Share;

    public EmitParticles particules;
    public Vector2[] centers_particules;
    public GameObject nextButton;
    public UI ui;

    public void OnGoodJob() {
        CommonAnalytics.TrackGoodJob(game);
        MusiqueAmbiances.I.jingle();
        savedGame.val = string.Empty;
        achi_count_total_games.val++;
        achi_count_total_coins.val += game.countCoins;
        achi_count_total_hint.val += game.stats.hintUsed;
        if (game.stats.time < game.expectedTime)
            achi_count_total_levels_time.val++;
        if (game.stats.hintUsed == 0)
            achi_count_total_levels_without_hint.val++;
        openForm();
        int d = currentDifficulty.val;
        int pack = currentPack[d];
        int level = currentLevel[d,pack];
        if(!LevelDone[d,pack,level]) {
            LevelDone[d,pack,level] = true;
            CountLevelDone[d,pack]++;
            if (CountLevelDone[d, pack] == 100)
                PluginScript.Instance.submitAchievement(achi_finish_pack);
            CountLevelDoneDifficulty[d]++;
        }

        int moneyIncr = MoneyGagnee(d, pack, level);
        goodJobMoneyIncr.text = "+" + moneyIncr;
        StartCoroutine(goodJobAnim(d, pack, level, moneyIncr));

    }
    IEnumerator goodJobAnim(int d,int pack, int level, int moneyIncr)
    {
        ui.animateFor(7);
        nextButton.SetActive(level != 99);

        Pan_ingameGoodJob.SetActive(false);

        float ssc = game.sizeCell;
        if (game.minSizeCell != ssc)
        {
            float T = Time.time;
            while (Time.time - T < 1.0f)
            {
                float f = Time.time - T;
                game.sizeCell = (1.0f - f) * ssc + game.minSizeCell * (f);
                game.ZoomMe(1.0f,true);
                yield return false;
            }
        }
        yield return new WaitForSeconds(1f);
        goodjob.SetActive(true);
        ingame.SetActive(false);
        Money.val += moneyIncr;

        yield return new WaitForSeconds(2);
        
        foreach (Vector2 v in centers_particules) {
            particules.Emit(v);
            yield return new WaitForSeconds(0.5f);
        }
        if (achi_count_total_games.val % 13 == 0 && !PluginUtils.shared.ask4Rate_never.val && !thisSessionAsk)
        {
            ui.animateFor(3);
            yield return new WaitForSeconds(2.5f);
            ask4Rate.SetActive(true);
            thisSessionAsk = true;
        }
        else
            if (achi_count_total_games.val % 17 == 0 && !PluginUtils.shared.ask4Share_never.val && !thisSessionAsk)
            {
                ui.animateFor(3);
                yield return new WaitForSeconds(2.5f);
                ask4Share.SetActive(true);
                thisSessionAsk = true;
            }
    }
    public void OnGoodJobLoadNext() {
        CommonAnalytics.TrackGoodJobNext(game);
        int d = currentDifficulty.val;
        int pack = currentPack[d];
        int level = currentLevel[d,pack];
        if (level != 99) {
            NextLevel();
        }
        
        game.loadlevel(currentDifficulty.val, pack, currentLevel[d, pack]);
        game.enabled = true;
        ingame.SetActive(true);
            goodjob.SetActive(false);
    }
    public void OnGoodJobRetry() {
        CommonAnalytics.TrackGoodJobRetry(game);
        game.enabled = true;
        game.Reset();
        ingame.SetActive(true);
        goodjob.SetActive(false);
    }
    public void OnGoodJobGoBack() {
        CommonAnalytics.TrackGoodJobHome(game);
        goodjob.SetActive(false);
        levelSelector.SetActive(true);
    }

    public void GetSolution() {
        StartCoroutine(IGetSolution());
    }
    public IEnumerator IGetSolution() {
        CommonAnalytics.SolutionOKVideo(game);
        pause.SetActive(false);
        ui.animateFor(10);
        yield return new WaitForSeconds(1);
        game.GetSolution();
    }
}
