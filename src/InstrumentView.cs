/*
 * Loads a model bundle for an item id and shows an instance of it under an empty "InstrumentView"
 * object. The constructor looks the id up in ContentMap.ArtikulModels, starts the bundle load
 * through FilesManager and queues UpdateModel on QueueManager, which later instantiates the loaded
 * prefab. Dispose releases the bundle holder and destroys both objects.
 */
using UnityEngine;
using TelnoFen.Infrastructure;
using TelnoFen.Infrastructure.FileSystem;
using System;
using TelnoFen.MagicCraft.Content;

public class InstrumentView : IDisposable
{
    private FilesManager filesManager_;
    private QueueManager queueManager_;
    private GameObject model_;
    private FileHolder fileHolder_;
    private bool hand_;

    public InstrumentView(int modelID, bool hand = true)
    {
        hand_ = hand;
        SingletonManager.Get(out filesManager_);
        SingletonManager.Get(out queueManager_);
        View = new GameObject("InstrumentView");
        // Ready is false only when the id has no model entry; View still exists then, but no load
        // is started and no task is queued.
        Ready = true;
        if (!ContentMap.ArtikulModels.TryGetValue(modelID, out ArtikulModelsEntries artikulModels))
        {
            Ready = false;
            return;
        }

        Bundle = artikulModels.GetFullBundlePath();

        fileHolder_ = filesManager_.AddLoadBundleTask(Bundle);

        queueManager_.AddTask(UpdateModel);
    }

    public GameObject View { get; private set; }
    public bool Ready { get; private set; }
    public string Bundle { get; private set; }

    /// <summary>
    /// Reads the prefab through the holder created in the constructor and resets the instance's
    /// local transform so it sits exactly at View's origin; when built for the hand, the instance
    /// goes on layer 9.
    /// </summary>
    private void UpdateModel()
    {
        // A view disposed or destroyed before the task ran gets no model.
        if (View == null) return;
        GameObject modelTemp = (GameObject)fileHolder_.GetBundle();
        model_ = GameObject.Instantiate(modelTemp);
        model_.transform.SetParent(View.transform);
        model_.transform.localPosition = Vector3.zero;
        model_.transform.localRotation = Quaternion.identity;
        model_.transform.localScale = Vector3.one;
        if (hand_) model_.layer = (int)UnityLayers.HandEnviroment;
    }

    public void Dispose()
    {
        if (fileHolder_ != null)
        {
            fileHolder_.Dispose();
            fileHolder_ = null;
        }

        UnityEngine.Object.Destroy(model_);
        UnityEngine.Object.Destroy(View);
        model_ = null;
        View = null;
    }
}
