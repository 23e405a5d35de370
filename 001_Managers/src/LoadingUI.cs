/*
 * Runs a queue of LoadingTasks one at a time on a loading screen. Each task's progress tweens the
 * slider, and the slider's changes update the percentage text. When a task succeeds the next one
 * starts. After the last task, or on any failure, the screen is closed through
 * UIManager.LoadingFinish and the caller's callback receives the result.
 */
using BaseUI;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;
using Util;
using System.Collections.Generic;

namespace Managers
{
    public class LoadingUI : AbstractUI
    {
        [SerializeField]
        private Slider slider;

        [SerializeField] private TMP_Text progressText;

        private string LoadingText = "Loading...";

        private bool showProgress = true;
        private LoadingTask _task;
        private List<LoadingTask> tasks;
        private UnityAction<bool> finishCallback;
        public void StartLoad(List<LoadingTask> tasks,UnityAction<bool> finishCallback,string context = "txt_loading", bool showProgress = true)
        {
            this.tasks = tasks;

            this.showProgress = showProgress;
            // A context such as "[Updating]" is shown literally as "Updating". Any other value is
            // a localization key with "..." appended.
            if (context.StartsWith("[") && context.EndsWith("]"))
            {
                LoadingText = context.Substring(1,context.Length-2);
            }
            else
            {
                LoadingText = LocalizationManager.GetString(context)+"...";
            }
            
            // The task list must be non-empty. It is consumed in place, so the caller's list
            // shrinks as tasks start.
            _task = tasks[0];
            Reset();
            _task.progressNotify += UpdateProgress;
            _task.finishCallback += OnFinish;
            _task.StartTask();
            tasks.RemoveAt(0);
            this.finishCallback = finishCallback;
            slider.onValueChanged.AddListener(ProgressTxtChange);
            LogUtil.Log($"start loading at {TimeRecorder.GameStartTime()}","LoadingUI");
            Debug.Log(LoadingText+" start loading()...");
           
        }
        
        public void OnFinish(bool result)
        {
            slider.DOKill();
            // The bar is tweened to full over 0.2s before the next step, so each task visibly
            // completes.
            slider.DOValue(1, 0.2F).OnComplete( ()=> {
                // A failure stops the queue, and the tasks still waiting are never started.
                if (!result)
                {
                    if (finishCallback!=null)
                    {
                        finishCallback.Invoke(result);
                    }
                    GameManager.GetUIManager().LoadingFinish(this);
                    return;
                }

                if (tasks.Count == 0)
                {
                    LogUtil.Log($"end loading at {TimeRecorder.GameStartTime()}","LoadingUI");
                    GameManager.GetUIManager().LoadingFinish(this);
                    finishCallback?.Invoke(result);
                }

                else
                {
                    _task = tasks[0];
                    _task.progressNotify += UpdateProgress;
                    _task.finishCallback += OnFinish;
                    _task.StartTask();
                    tasks.RemoveAt(0);
                    // The slider is reset so the next task's progress starts from zero.
                    slider.value = 0f;
                }
            });
        }
        
        public void ProgressTxtChange(float val)
        {
            if(showProgress)
                progressText.text = $"{LoadingText} {(int)(val * 100)}%";
        }

        public void UpdateProgress(float val)
        {
            // Killing the running tween lets each progress update replace the previous one instead
            // of stacking.
            slider.DOKill();
            slider.DOValue(val, 0.2F);
        }

        public void Reset()
        {
            slider.value = 0f;
            progressText.text = "";
        }

    }
}
