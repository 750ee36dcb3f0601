/*
 * Keeps one global instance for sound playback. Awake adds the source used for question reading
 * and result sounds. Question reading loops through a coroutine that waits for the clip length
 * plus an interval, then checks mCurPlayTag before playing again, so StopQuestion or a new loop
 * ends the old one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// 音频管理服务
public class AudioMgr : MonoBehaviour
{
    // 问题音频源
    public AudioSource mQUestionAudioSource;
    // 点击音频源
    public AudioSource mClickAudioSource;

    /// <summary>
    /// Set in Awake; GetIns returns null before that and the last instance to wake afterwards.
    /// </summary>
    protected static AudioMgr mIns;
    // 问题音频是暂停 标记
    protected bool mQuestionAudioPauseing;
    /// <summary>
    /// Path of the active reading loop, or null when stopped.
    /// </summary>
    protected string mCurPlayTag;

    public static AudioMgr GetIns()
    {
        return mIns;
    }

    private void Awake()
    {
        // Created here, so any source assigned to this field in the Inspector is replaced.
        mQUestionAudioSource = this.gameObject.AddComponent<AudioSource>();
        mQUestionAudioSource.loop = false;
        mQuestionAudioPauseing = false;
        mIns = this;
    }

    // Update is called once per frame
    void Update()
    {

    }

    // 播放点击音效
    public void PlayClickSound()
    {
        mClickAudioSource.Play();
    }

    // 播放答案结果
    public void PlayAnswerResult(bool isCorrect)
    {
        if (isCorrect)
        {
            this.PlaySound("其它音效/答题正确音效");
        }
        else
        {
            this.PlaySound("其它音效/答题错误音效");
        }
    }

    // 播放问题
    public AudioClip PlayQuestion(string audioPath)
    {
        return this.PlaySound(string.Format("读题音效/{0}", audioPath));
    }

    // 播放音效
    public AudioClip PlaySound(string audioPath)
    {
        // Loads from Resources on each call and replaces whatever the question source was playing.
        AudioClip clip = Resources.Load<AudioClip>(string.Format("Sounds/{0}", audioPath));
        mQUestionAudioSource.clip = clip;
        mQUestionAudioSource.Play();
        return clip;
    }

    // 播放问题和间隔循环
    public void PlayQuestionAndIntervalLoop(string audioPath, float intervalS)
    {
        // One loop at a time: a loop still waiting, even for the same path, ends here.
        StopAllCoroutines();
        mCurPlayTag = audioPath;
        var questionClipTime = 0.0f;
        // While paused no clip plays and the wait is only intervalS, so the loop keeps checking
        // silently until resumed.
        if (mQuestionAudioPauseing == false)
        {
            questionClipTime = PlayQuestion(audioPath).length;
        }
        StartCoroutine(StartMethod(audioPath, intervalS + questionClipTime, () =>
        {
            this.PlayQuestionAndIntervalLoopCall(audioPath, intervalS);
        }));
    }

    // 当播放问题和间隔循环调用时
    protected void PlayQuestionAndIntervalLoopCall(string audioPath, float intervalS)
    {
        // mCurPlayTag works as a cancel token: StopQuestion clears it, so a stopped loop ends
        // without replaying.
        if (audioPath != mCurPlayTag)
        {
            return;
        }
        this.PlayQuestionAndIntervalLoop(audioPath, intervalS);
    }

    // 启动方法
    private IEnumerator StartMethod(string audioPath, float clipLength, System.Action finishCallBack)
    {
        yield return new WaitForSeconds(clipLength);
        // A changed or cleared tag means a newer loop or StopQuestion has taken over, so this wait
        // ends quietly.
        if (audioPath == mCurPlayTag)
        {
            finishCallBack?.Invoke();
        }
    }

    // 停止问题
    public void StopQuestion()
    {
        mQUestionAudioSource?.Stop();
        // Clearing the tag cancels any waiting loop iteration.
        mCurPlayTag = null;
    }

    // 暂停问题
    public void PauseQuestion()
    {
        mQuestionAudioPauseing = true;
        mQUestionAudioSource?.Stop();
    }

    // 恢复问题
    public void ResumeQuestion()
    {
        mQuestionAudioPauseing = false;
    }
}
