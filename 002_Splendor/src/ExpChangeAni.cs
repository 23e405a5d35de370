/*
 * Plays the experience-gain effect on the main menu: a pooled particle effect flies toward the
 * player info, and each finished particle raises the shown exp by one. When the effect stops, a
 * one-second sequence destroys it and starts ShowLvAni. ShowLvAni animates the level text only
 * when the level changed, then shows the final level and exp. AniFinish is called only at the end
 * of ShowLvAni, so this step ends after the particles and the level tween. currentExp is the
 * counter shared between the particle callbacks and the exp display.
 */
using BaseUI;
using Managers;
using DG.Tweening;
using UnityEngine;
using AssetKits.ParticleImage;
using UnityEngine.UI;

namespace Splendor
{
    public class ExpChangeAni : UIAnimation
    {

        /// <summary>
        /// Lower and upper bounds for the clamped float time computed in PlayAni0.
        /// </summary>
        private const float MIN_TIME = 0.1f;
        private const float MAX_TIME = 0.3f;
        private int _fromLv;
        private int _toLv;
        private int _fromExp;
        private int _toExp;
        private int _addExp;

        /// <summary>
        /// Counts finished particles; the constructor sets it to zero so each instance counts from
        /// zero.
        /// </summary>
        private int currentExp = 0;
        /// <summary>
        /// Anchored positions the player info moves between during a level change: out to the
        /// middle position and back to the initial one.
        /// </summary>
        private Vector2 playerInfoInitPos = new Vector2(50, -50);
        private Vector2 playerInfoMidPos = new Vector2(200, -300);

        public ExpChangeAni(SplendorMainMenu ui, int fromLv, int toLv, int fromExp, int toExp, int addExp) : base(ui)
        {
            _fromLv = fromLv;
            _toLv = toLv;
            _fromExp = fromExp;
            _toExp = toExp;
            _addExp = addExp;
            currentExp = 0;
        }

        public override void PlayAni0()
        {
            SplendorMainMenu mainMenu = GetUi<SplendorMainMenu>();
            // 0.05 per exp point, clamped: 1 exp gives 0.05, raised to 0.1; 4 exp gives 0.2; 10
            // exp gives 0.5, lowered to 0.3.
            float ExpFloatTime = _addExp * 0.05f;
            if (ExpFloatTime < MIN_TIME)
            {
                ExpFloatTime = MIN_TIME;
            }
            else if (ExpFloatTime > MAX_TIME)
            {
                ExpFloatTime = MAX_TIME;
            }

            PlayExpParticle(mainMenu, _addExp);

        }

        public void ShowLvAni()
        {
            SplendorMainMenu mainMenu = GetUi<SplendorMainMenu>();
            Sequence mySequence = DOTween.Sequence();

            // With no level change the sequence holds only the final callback, so the final exp is
            // shown at once.
            if (_fromLv != _toLv)
            {
                RectTransform playerInfo = mainMenu.GetPlayerInfo().GetComponent<RectTransform>();
                mySequence.Append(playerInfo.DOAnchorPos(playerInfoMidPos, 0.2f));
                // The new level text is set in OnComplete, while the text is at zero scale, so the
                // change stays hidden until it grows back.
                mySequence.Append(mainMenu.GetLvTxt().transform.DOScale(Vector2.zero, 0.2f).SetDelay(0.2f).OnComplete(()=> {
                    mainMenu.GetLvTxt().text = _toLv.ToString();
                }));
                mySequence.Append(mainMenu.GetLvTxt().transform.DOScale(Vector2.one, 0.2f));
                mySequence.Append(playerInfo.DOAnchorPos(playerInfoInitPos, 0.2f).SetDelay(0.5f));

            }
            
            // Appended last, so it runs after any level tween; this is where the step reports that
            // it is finished.
            mySequence.AppendCallback(() =>
            {
                mainMenu.ShowExpInfo(_toLv, _toExp);
                AniFinish();
            });
            mySequence.Play();
        }

        public void PlayExpParticle(SplendorMainMenu mainMenu, int exp)
        {
            ParticleImage particle = ObjectPoolManager.GetInst().CreateGameObjectInstance<ParticleImage>("mainmenu.ab", "ExpParticleEff", mainMenu.gameObject);
            particle.transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            // The exp amount is written as the emission rate, and the finish listener below counts
            // particles against _addExp.
            particle.rateOverLifetime = exp;
            particle.attractorTarget = mainMenu.GetPlayerInfo();
            // The effect comes from the pool, so the last win's listeners are dropped first.
            particle.onAnyParticleFinished.RemoveAllListeners();
            particle.onParticleStop.RemoveAllListeners();
            particle.onAnyParticleFinished.AddListener(() =>
            {
                // Random.Range with integers excludes the upper bound, so Coin1 to Coin3 are
                // chosen.
                AudioManager.GetInst().PlaySoundByPath("uiaudios.ab", string.Format("Coin{0}", Random.Range(1, 4)), particle.gameObject);

                currentExp++;
                // Stops the display from going past _fromExp + _addExp if more particles finish
                // than the exp gained.
                if (currentExp <= _addExp)
                {
                    // The display stays at _fromLv even when the sum crosses a level; the new
                    // level and exp appear only in ShowLvAni.
                    mainMenu.ShowExpInfo(_fromLv, currentExp + _fromExp);
                }
            });
            particle.onParticleStop.AddListener(() =>
            {
                Sequence mySequence = DOTween.Sequence();
                // Waits one second before the effect is destroyed and the level animation starts.
                mySequence.SetDelay(1);
                mySequence.OnComplete(()=> {
                    GameObjectManager.DestroyGameObject(particle.gameObject);
                    ShowLvAni();
                });

                mySequence.Play();
            });
            particle.Play();
        }
    }

}
