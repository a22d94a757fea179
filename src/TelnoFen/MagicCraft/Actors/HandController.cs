/*
 * Builds and drives the first-person hand shown by the weapon camera: the hand model, a held voxel
 * block, or a tool or item view. The constructor builds a tree of pivots under the weapon camera
 * and then makes three DOTween sequences: a looping shake, a hit swing and a lower-and-raise
 * switch. Callers start and stop swings with SingleHit, StartHit and StopHit, change the held item
 * with UpdateHandItem, and call UpdateRotation every frame so the G key can turn a held block.
 * GetHandledRotation returns the block's snapped orientation. NewArticul is shared: UpdateHandItem
 * sets it, and the switch callback and rotation checks read it.
 */
using System;
using TelnoFen.Infrastructure;
using TelnoFen.MagicCraft.Content;
using TelnoFen.VoxelEngine;
using DG.Tweening;
using UnityEngine;

namespace TelnoFen.MagicCraft.Actors
{
    public class HandController
    {
        public bool DebugRotation = false;

        public bool RotatebleVoxel;

        /// <summary>
        /// Pivots that the hit sequence animates: AnimHand carries the arm model, AnimTool carries
        /// tool and item views, and AnimItem carries the voxel position.
        /// </summary>
        GameObject AnimHand;
        GameObject AnimItem;
        GameObject AnimTool;

        GameObject Holder;
        GameObject HandModel;
        GameObject Hold;

        /// <summary>
        /// voxelRotation_ turns the visible held block, while invisibleRotation_ stores the
        /// unsnapped rotation that rotation input builds up.
        /// </summary>
        GameObject voxelPosition_;
        GameObject voxelRotation_;
        GameObject invisibleRotation_;
        GameObject voxelView_;

        InstrumentView instrumentView_;
        ArtikulView articulView_;

        InputManager inputManager_;
        PlayerController playerController_;
        CameraManager cameraManager_;
        
        public float HitDuration = 0.3f;
        public float SwitchDuration = 0.2f;
        public float RotationCoeff = 0.3f;



        /// <summary>
        /// Multiplies the shake offset; the hit tweens pull it toward 0 during the wind-up and back
        /// toward 1 during the return.
        /// </summary>
        float HandShakingDampher = 1.0f;
        bool RotateVoxelInHand = false;

        InputEventArgs inputEventArgsBlank_ = null;

        /// <summary>
        /// When true, the hit sequence pauses at the end of its current cycle; OnEndHit then clears
        /// the flag.
        /// </summary>
        bool stopHit_ = true;
        /// <summary>
        /// Starts at -1 so the first switch to articul 0 still rebuilds the hand.
        /// </summary>
        int oldArticul = -1;
        Sequence hitSequence_;
        Sequence switchSequence_;
        Sequence shakingSequence_;

        /// <summary>
        /// Driven between -1 and 1 by the shake tween; HandShakingPower defaults to 0, so there is
        /// no shake until it is set.
        /// </summary>
        float HandShaking = 0;
        public float HandShakingPower = 0;

        /// <summary>
        /// Target articul; SwitchArticul applies it halfway through the switch animation.
        /// </summary>
        int NewArticul = 0;


        /// <summary>
        /// Raised at the strike point of each swing, with this as sender and null args.
        /// </summary>
        public event EventHandler HitEvent;

        public HandController(CameraManager manager, PlayerController controller, bool rotatable)
        {
            // When true, the two rotation pivots stay unparented and UpdateRotation copies their
            // position from voxelPosition_ every frame.
            RotatebleVoxel = rotatable;

            SingletonManager.Get<InputManager>(out inputManager_);

            cameraManager_ = manager;
            playerController_ = controller;

            // container 

            Holder = new GameObject("Holder");
            var tr = Holder.transform;
            // Every hand object is a child of the weapon camera, so the hand follows the view.
            tr.SetParent(cameraManager_.WeaponCamera.transform);
            tr.localPosition = Vector3.zero;
            tr.localRotation = Quaternion.identity;
            tr.localScale = Vector3.one;
            Holder.layer = (int)UnityLayers.HandEnviroment;

            AnimHand = new GameObject("Anim.Hand");
            tr = AnimHand.transform;
            tr.SetParent(Holder.transform);
            tr.localPosition = new Vector3(0.175f, -0.3f, 0.3f);
            tr.localRotation = Quaternion.Euler(-50, 0, -30);
            tr.localScale = Vector3.one;
            AnimHand.layer = (int)UnityLayers.HandEnviroment;


            // Load and set hand-model
            HandModel = (GameObject)GameObject.Instantiate(Resources.Load("Arm"));
            tr = HandModel.transform;
            tr.SetParent(AnimHand.transform);
            tr.localPosition =  new Vector3(0, 0, -0.1f);
            tr.localRotation =  Quaternion.Euler(-90f, -180, 0);
            tr.localScale = new Vector3(0.4f, 0.6f, 0.4f);
            HandModel.layer = (int)UnityLayers.HandEnviroment;

            AnimItem = new GameObject("Anim.Item");
            tr = AnimItem.transform;
            tr.SetParent(Holder.transform);
            tr.localPosition = Vector3.zero;
            tr.localRotation = Quaternion.identity;
            tr.localScale = Vector3.one;
            AnimItem.layer = (int)UnityLayers.HandEnviroment;
            
            voxelPosition_  = new GameObject("Voxel Position");
            voxelPosition_.transform.SetParent(AnimItem.transform);
            voxelPosition_.transform.localPosition = new Vector3(0.5f, -0.55f, 1.2f);
            voxelPosition_.transform.localRotation = Quaternion.Euler(0, -50, 0);
            voxelPosition_.transform.localScale = Vector3.one * 0.4f;
            // Holds the held block; its scale of 0.4 shrinks the voxel pivots that are parented to
            // it.
            voxelPosition_.AddComponent<BoxCollider>();
            voxelPosition_.layer = (int)UnityLayers.HandEnviroment;

            voxelRotation_ = new GameObject("Voxel Rotation");
            if(!RotatebleVoxel)
            {
                voxelRotation_.transform.SetParent(voxelPosition_.transform);
                voxelRotation_.transform.localPosition = Vector3.zero;
                voxelRotation_.transform.localRotation = Quaternion.identity;
                voxelRotation_.transform.localScale = Vector3.one;
            } else {
                // Unparented, so its local rotation is also its world rotation.
                voxelRotation_.transform.localScale =  Vector3.one * 0.6f;
            }

            voxelRotation_.layer = (int)UnityLayers.HandEnviroment;

            if(DebugRotation)
            {
                // The debug cube makes the unsnapped rotation visible.
                invisibleRotation_ = GameObject.CreatePrimitive(PrimitiveType.Cube);
                invisibleRotation_.name = "Invisible Rotation";
            } else {
                invisibleRotation_ = new GameObject("Invisible Rotation");
            } 
            
            if(!RotatebleVoxel)
            {
                invisibleRotation_.transform.SetParent(voxelPosition_.transform);
                // Sets world rotation to identity, not local rotation.
                invisibleRotation_.transform.localPosition = Vector3.one * 0.5f;
                invisibleRotation_.transform.rotation = Quaternion.identity;
                invisibleRotation_.transform.localScale =  Vector3.one;
            } else {
                invisibleRotation_.transform.localScale =  Vector3.one * 0.12f;
            }
            // Removes the collider that the debug primitive cube comes with.
            GameObject.Destroy(invisibleRotation_.GetComponent<BoxCollider>());
            
            invisibleRotation_.layer = (int)UnityLayers.HandEnviroment;

            AnimTool = new GameObject("Anim.Tool");
            tr = AnimTool.transform;
            tr.SetParent(Holder.transform);
            tr.localPosition = new Vector3(0.8f, -0.9f, 1.2f);
            tr.localRotation = Quaternion.identity;
            tr.localScale = Vector3.one;
            AnimTool.layer = (int)UnityLayers.HandEnviroment;

            // The weapon camera draws only the hand layer and clears depth alone, so the hand
            // draws over the existing image without being cut by world geometry.
            cameraManager_.WeaponCamera.cullingMask = (int)UnityLayerFlags.HandEnviroment;
            cameraManager_.WeaponCamera.clearFlags = CameraClearFlags.Depth;
            
            MakeSequences(); 
        }
        
        public void TryBeginRotation(object sender,InputEventArgs args)
        {
            ArtikulsEntries entries;
            if(!ContentMap.Artikuls.TryGetValue(NewArticul, out entries))
                return;    

            VoxelsEntries voxelEntrie;
            if(!ContentMap.Voxels.TryGetValue(entries.voxel_id, out voxelEntrie))
                return;

            // Rotation only starts when bit 3 of the held voxel's logic_flags is set. It uses
            // NewArticul, so the check follows the most recent request even during a switch.
            if((((voxelEntrie.logic_flags >> 3 )& 0x1)) != 0)
            {
                args.used = true;
                RotateVoxelInHand = true;
                // Turns off camera control so rotation input turns the block and not the view.
                playerController_.CamControlEnabled = false;
            }
         }

        public void TryEndingRotation(object sender,InputEventArgs args)
        {
            if(RotateVoxelInHand)
            {
                args.used = true;
                // Copies the snapped, possibly mid-lerp, visible rotation into the invisible pivot
                // so the next drag starts from what the player sees.
                invisibleRotation_.transform.localRotation = voxelRotation_.transform.localRotation;
            }
            RotateVoxelInHand = false;
            // Runs in every case, so releasing the key always gives camera control back.
            playerController_.CamControlEnabled = true;
        }
        public void UpdateRotation()
        {
            // Created once and then reused by every key-driven call.
            if(inputEventArgsBlank_ == null)
                inputEventArgsBlank_ = new InputEventArgs();

            if(Input.GetKeyDown(KeyCode.G))
                TryBeginRotation(null, inputEventArgsBlank_);
            if(Input.GetKeyUp(KeyCode.G))
                TryEndingRotation(null, inputEventArgsBlank_);

            voxelRotation_.transform.position = voxelPosition_.transform.position;
            if(DebugRotation)
                invisibleRotation_.transform.position = voxelPosition_.transform.position;

            if(RotateVoxelInHand)
            {
                if(RotatebleVoxel)
                    voxelRotation_.transform.position = voxelPosition_.transform.position + voxelPosition_.transform.up * 0.1f;
                // The invisible pivot takes the raw input scaled by 10, passed to Transform.Rotate
                // about the player camera's up and right vectors.
                var inputDir = inputManager_.GetRotate() * 10;
                invisibleRotation_.transform.Rotate(cameraManager_.PlayerCamera.transform.up, inputDir.x);
                invisibleRotation_.transform.Rotate(cameraManager_.PlayerCamera.transform.right, inputDir.y);
                Vector3 rotated = invisibleRotation_.transform.localRotation.eulerAngles;
                // Rounds each Euler angle to the nearest multiple of 90. For example, 130 gives
                // 1.44+0.5, truncated to 1, which is 90; 140 gives 2.06, truncated to 2, which is
                // 180; 350 gives 360, which is the same as 0. Angles are never negative here, so
                // truncation works as rounding.
                rotated.x = (int)(rotated.x / 90.0f + 0.5f) * 90;
                rotated.y = (int)(rotated.y / 90.0f + 0.5f) * 90;
                rotated.z = (int)(rotated.z / 90.0f + 0.5f) * 90;
                // Moves 20% of the remaining way per call, so the visible block eases toward the
                // right-angle target.
                voxelRotation_.transform.localRotation = Quaternion.Lerp(
                    voxelRotation_.transform.localRotation,
                    Quaternion.Euler(rotated),
                    0.2f);

            }
        }
        public Quaternion GetHandledRotation()
        {
            // Local rotation of the visible block; when RotatebleVoxel is set this is also its
            // world rotation. It may still be partway through the lerp.
            return voxelRotation_.transform.localRotation;
        }
        private void MakeSequences()
        {
            shakingSequence_ = DOTween.Sequence();
            HandShaking = -1;
            // The shake tween runs HandShaking from -1 to 1 in 0.3 s and back again, forever.
            // Holder moves sideways by h·power·damp·2.6 and upward by h²·power·damp·0.8, so the
            // hand rises at both ends. For example, with power 0.01 and damp 1, h=±1 gives
            // x=±0.026 and y=0.008.
            shakingSequence_.Insert(0.0f,DOTween.To(()=>{return HandShaking;},p=>{
                HandShaking = p;
                Holder.transform.localPosition = new Vector3(HandShaking * HandShakingPower * HandShakingDampher * 2.6f,
                        Mathf.Pow(HandShaking,2) * HandShakingPower * HandShakingDampher * 0.8f, 0);

            },1.0f, 0.3f).SetEase(Ease.InOutQuad)).SetLoops(-1,LoopType.Yoyo);

            hitSequence_ = DOTween.Sequence();

            
            // Each hit pair winds up over the first 20% of HitDuration and returns over the
            // remaining 80%. With 0.3 s, that is 0.06 s and 0.24 s.
            hitSequence_.Insert(0.0f, DOTween.To(()=>{return AnimHand.transform.localRotation;},p=>{
                AnimHand.transform.localRotation = p;
                HandShakingDampher = Mathf.Lerp(HandShakingDampher, 0f, 0.2f);
            },new Vector3(-15,-20,0f),HitDuration* 0.2f).SetEase(Ease.OutQuad));

            hitSequence_.Insert(0.2f * HitDuration, DOTween.To(()=>{return AnimHand.transform.localRotation;},p=>{
                AnimHand.transform.localRotation = p;
                HandShakingDampher = Mathf.Lerp(HandShakingDampher, 1.0f, 0.2f);
            },new Vector3(-50f, 0, -30f), HitDuration* 0.8f).SetEase(Ease.InOutQuad));

            hitSequence_.Insert(0.0f, DOTween.To(()=>{return HandModel.transform.localPosition;},p=>{
                HandModel.transform.localPosition = p;
            },new Vector3(0,0,0.1f),HitDuration* 0.2f).SetEase(Ease.InOutQuad));
            hitSequence_.Insert(0.2f * HitDuration, DOTween.To(()=>{return HandModel.transform.localPosition;},p=>{
                HandModel.transform.localPosition = p;
            },new Vector3(0,0,-0.1f),HitDuration* 0.8f).SetEase(Ease.OutBack));


            hitSequence_.Insert(0.0f, DOTween.To(()=>{return AnimItem.transform.localPosition;},p=>{
                AnimItem.transform.localPosition = p;
            },new Vector3(-0.1f,0,0.4f),HitDuration* 0.2f).SetEase(Ease.InQuad));
            hitSequence_.Insert(0.2f * HitDuration, DOTween.To(()=>{return AnimItem.transform.localPosition;},p=>{
                AnimItem.transform.localPosition = p;
            },new Vector3(0,0,0),HitDuration* 0.8f).SetEase(Ease.InQuad));

            hitSequence_.Insert(0.0f, DOTween.To(()=>{return AnimTool.transform.localRotation;},p=>{
                AnimTool.transform.localRotation = p;
                HandShakingDampher = Mathf.Lerp(HandShakingDampher, 0f, 0.2f);
            },new Vector3(70,0,0f),HitDuration* 0.2f).SetEase(Ease.InQuad));
            hitSequence_.Insert(0.2f * HitDuration, DOTween.To(()=>{return AnimTool.transform.localRotation;},p=>{
                AnimTool.transform.localRotation = p;
                HandShakingDampher = Mathf.Lerp(HandShakingDampher, 1.0f, 0.2f);
            },new Vector3(0,0,0f),HitDuration* 0.8f).SetEase(Ease.InOutQuad));

            hitSequence_.Insert(0.0f, DOTween.To(()=>{return AnimTool.transform.localPosition;},p=>{
                AnimTool.transform.localPosition = p;
            },new Vector3(0.4f,-0.9f,1.2f),HitDuration* 0.2f).SetEase(Ease.InQuad));
            hitSequence_.Insert(0.2f * HitDuration, DOTween.To(()=>{return AnimTool.transform.localPosition;},p=>{
                AnimTool.transform.localPosition = p;
            },new Vector3(0.8f,-0.9f,1.2f),HitDuration* 0.8f).SetEase(Ease.InQuad));

            // OnHit fires at the end of the wind-up, and OnEndHit fires at the end of each cycle,
            // where it may pause the loop. Durations are taken from HitDuration as it was when the
            // sequence was built.
            hitSequence_.InsertCallback(0.2f * HitDuration, OnHit);
            hitSequence_.InsertCallback(HitDuration, OnEndHit);
            // Loops forever and starts paused; the hit methods control playback.
            hitSequence_.SetLoops(-1);
            hitSequence_.Pause();

            
            switchSequence_ = DOTween.Sequence();
            // Keeps the sequence after it completes, so UpdateHandItem can rewind and replay it.
            switchSequence_.SetAutoKill(false);

            var pos_down = Holder.transform.localPosition;
            pos_down.y-= 0.3f;

            // Captured at construction, where Holder's local position is zero, so the switch
            // returns Holder to that point.
            var pos_cur = Holder.transform.localPosition;

            switchSequence_.Insert(0.0f, DOTween.To(()=>{return Holder.transform.localPosition;},p=>{
                Holder.transform.localPosition = p;
            }, pos_down, SwitchDuration * 0.5f).SetEase(Ease.InQuad));

            switchSequence_.Insert(0.0f + SwitchDuration * 0.5f, DOTween.To(()=>{return Holder.transform.localPosition;},p=>{
                Holder.transform.localPosition = p;
            }, pos_cur, SwitchDuration * 0.5f).SetEase(Ease.OutQuad));



            // Swaps the item at the lowest point of the dip, while the hand is out of view.
            switchSequence_.InsertCallback(SwitchDuration * 0.5f, SwitchArticul);
            switchSequence_.Pause();
        }
        
        private void OnHit()
        {
            try
            {
                // Any exception from a subscriber is logged, so it does not escape the tween
                // callback.
                if (HitEvent != null)
                    HitEvent(this, null);
            }
            catch (Exception e)
            {
                Log.Exception(e);
            }
        }

        private void OnEndHit()
        {
            // Pauses only if a stop was requested; otherwise the loop starts another swing.
            if(stopHit_)
            {
                stopHit_ = false;
                hitSequence_.Pause();
            }
        }

        private void OnEndSwitch()
        {
            
        }

        public void SingleHit()
        {
            // Sets the stop flag before playing, so exactly one cycle runs and then pauses. If a
            // swing is already playing, this does nothing.
            if(!hitSequence_.IsPlaying())
            {
                stopHit_ = true;
                hitSequence_.Play();
            }
        }

        public void StartHit()
        {
            // Clears any pending stop, so a running loop keeps swinging.
            if(stopHit_)
                stopHit_ = false;

            if(!hitSequence_.IsPlaying())
                hitSequence_.Play();
        }

        public void StopHit()
        {
            // The current swing still finishes; the sequence pauses at its end.
            stopHit_ = true;
        }

        public void UpdateHandItem(int ArticulId)
        {
            // Restarts the dip from the beginning. If this is called again before the midpoint,
            // only the last ArticulId is applied.
            switchSequence_.Rewind();
            switchSequence_.Play();
            
            NewArticul = ArticulId;
        }

        private void SwitchArticul()
        {   
            // Reselecting the same articul keeps the current views.
            if(NewArticul == oldArticul)
                return;

            oldArticul = NewArticul;

            // Removes whatever the previous articul showed before building the new view.
            if(Hold != null)
            {
                GameObject.Destroy(Hold);
                Hold = null;
            }

            if(instrumentView_ != null)
            {
                instrumentView_.Dispose();
                instrumentView_ = null;
            }

            if(articulView_ != null)
            {
                articulView_.Dispose();
                articulView_ = null;
            }

            HandModel.SetActive(true);

            ArtikulsEntries entries;
            if(!ContentMap.Artikuls.TryGetValue(NewArticul, out entries))
            {
                // An unknown id leaves the bare hand visible.
                HitDuration = 0.2f;
                return;
            }
                

            if(entries == null || entries.id == 0)
                return;

            int instrument_id = entries.model_id; 
            UInt16 voxelId = (UInt16) entries.voxel_id;          

            HitDuration = 0.25f;

            // The first match wins: a model id gives a tool view, then a voxel id gives a rendered
            // block, and otherwise a generic item view is used. Each of these hides the arm model.
            if(instrument_id != 0)
            {
                instrumentView_ = new InstrumentView(instrument_id, true);
                instrumentView_.View.transform.SetParent(AnimTool.transform);
                instrumentView_.View.transform.localPosition = new Vector3(0,0,0);
                instrumentView_.View.transform.localRotation = Quaternion.Euler(0,80,0);
                instrumentView_.View.transform.localScale = Vector3.one;
                instrumentView_.View.layer = (int)UnityLayers.HandEnviroment;
                HandModel.SetActive(false);
            } else if (voxelId != 0)
            {
                Hold = VoxelSingleRenderer.RenderVoxel(NewArticul, voxelRotation_.transform);
                // Shifts the rendered block half a unit on every axis relative to the rotation
                // pivot.
                Hold.transform.localPosition = -0.5f * Vector3.one;
                Hold.layer = (int)UnityLayers.HandEnviroment;
                // Resets both pivots so a new block starts unrotated and the invisible pivot
                // matches the visible one.
                invisibleRotation_.transform.localRotation = voxelRotation_.transform.localRotation = Quaternion.identity;
                HandModel.SetActive(false);
            } else {
                articulView_ = new ArtikulView(NewArticul, true);
                articulView_.View.transform.SetParent(AnimTool.transform);
                articulView_.View.transform.localPosition = new Vector3(0, 0.25f, 0);
                articulView_.View.transform.localRotation = Quaternion.Euler(0,0,0);
                articulView_.View.transform.localScale = Vector3.one * 0.6f;
                HandModel.SetActive(false);
                HitDuration = 0.2f;
            }             
        }
    }
}
