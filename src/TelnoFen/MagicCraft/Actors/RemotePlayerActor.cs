/*
 * Shows another player as a skinned body with a nickname label and movement smoothed between
 * network updates. Each UpdateStatus starts a new interpolation from the current transform to the
 * received one and tweens the animator's Speed toward the distance covered. UnityUpdate,
 * subscribed in Build, advances that interpolation every frame. Build must run before UpdateStatus
 * or UpdateTarget, because it creates the animator and the label.
 */
using DG.Tweening;
using TelnoFen.Infrastructure;
using UnityEngine;

namespace TelnoFen.MagicCraft.Actors
{
    public class RemotePlayerActor : ClientPlayerActor
    {
        private GameObject nicknameHolder_;
        private NicknameHierarchy nicknameHierarchy_;
        private Vector3 nextPosition;
        private Quaternion nextRotation;

        private Vector3 previousPosition;
        private Quaternion previousRotation;

        /// <summary>
        /// Interpolation progress; it stays -1 until the first UpdateStatus, so the actor does not
        /// move before then.
        /// </summary>
        private float lerpValue = -1;
        private UnityEvent unityEvent_;
        private NGUIManager nguiManager_;
        private float speed = 5.0f;
        private float speedRatio = 1f;

        public RemotePlayerActor(int id, string persId, string nickname) : base(id)
        {
            Nickname = nickname;
            PersId = persId;
        }

        public string Nickname { get; private set; }
        public string PersId { get; private set; }
        public bool IsTargeted { get; private set; }

        public override void Dispose()
        {
            if (nicknameHolder_ != null)
            {
                UnityEngine.Object.Destroy(nicknameHolder_);
            }
            unityEvent_.Unsubscribe(UnityEventType.Update, UnityUpdate);
            base.Dispose();
        }

        internal override void Build(Vector3 spawnPosition)
        {
            speed = 0;
            base.Build(spawnPosition);

            AddBody();

            SingletonManager.Get(out unityEvent_);
            unityEvent_.Subscribe(UnityEventType.Update, UnityUpdate);

            GameObject.name = "RemotePlayerActor " + UserId;
            nicknameHolder_ = new GameObject("NickNameHolder");
            nicknameHolder_.transform.SetParent(GameObject.transform, false);
            // The offset is added after parenting, so it raises the holder 2 world units above the
            // actor's root.
            nicknameHolder_.transform.position += Vector3.up * 2f;

            SingletonManager.Get(out nguiManager_);
            nicknameHierarchy_ = nguiManager_.SetNickname(Nickname, nicknameHolder_.transform);
        }

        public void UpdateTarget(bool isOn)
        {
            if (IsTargeted == isOn) return;

            // A targeted player shows as <<name>> in green; clearing the target restores the plain
            // name in white.
            nicknameHierarchy_.label.text = isOn ? $"<<{Nickname}>>" : Nickname;
            nicknameHierarchy_.label.color = isOn ? Color.green : Color.white;

            IsTargeted = isOn;
        }

        internal override void UpdateStatus(Vector3 position, Quaternion rotation, bool isDigging = false)
        {
            lerpValue = 0;

            previousPosition = GameObject.transform.position;
            previousRotation = GameObject.transform.rotation;

            nextPosition = position;
            nextRotation = rotation;
            var distance = Vector3.Distance(previousPosition, nextPosition);

            // The animator Speed is tweened over one update interval toward the distance moved
            // times speedRatio; for example, a 0.5-unit step ends at Speed 0.5.
            DOTween.To(() => speed,
                          s =>
                          {
                              speed = s;
                              animator.SetFloat("Speed", s);
                          },
                          distance * speedRatio,
                          DataStorage.updateRate);

            animator.SetFloat("HitSpeed", isDigging?1:0);
        }

        private void UnityUpdate()
        {
            if (lerpValue >= 0)
            {
                // Progress grows by deltaTime/updateRate, so each move spans one update interval:
                // with updateRate 0.1 at 60 fps it takes about six frames. Lerp clamps values past
                // 1, so the actor then rests at the target.
                lerpValue += Time.deltaTime / DataStorage.updateRate;
                GameObject.transform.position = Vector3.Lerp(previousPosition, nextPosition, lerpValue);
                GameObject.transform.rotation = Quaternion.Lerp(previousRotation, nextRotation, lerpValue);
            }
        }
    }
}
