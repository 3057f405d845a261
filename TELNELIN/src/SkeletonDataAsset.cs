/*
 * Builds and caches a Spine SkeletonData and its AnimationStateData from an atlas plus one of
 * three sources. The sources are tried in the order _binaryFile, skeletonBinary, then JSON text.
 * ForceGetSkeletonData loads on the calling thread, while GetSkeletonData starts a worker thread
 * and gathers callers in onLoad until it finishes. Both paths apply the same mix table, and Reset
 * clears the cache.
 */
using System;
using UnityEngine;
using Spine;

public class SkeletonDataAsset : ScriptableObject {
	public AtlasAsset atlasAsset;
	/// <summary>
	/// Only the JSON reader receives this; the binary conversions are not given it.
	/// </summary>
	public float scale = 1;
	
	public TextAsset skeletonJSON;
	public SkeletonInfoAsset skeletonBinary;
	public SpineSkeletonBinary _binaryFile = null;
	
	/// <summary>
	/// Read by the same index as toAnimation and duration, so those arrays must be at least as long
	/// as this one.
	/// </summary>
	public string[] fromAnimation;
	public string[] toAnimation;
	public float[] duration;
	public float defaultMix;
	
	/// <summary>
	/// Once set, both getters return this without reloading until Reset clears it.
	/// </summary>
	SkeletonData skeletonData = null;
	AnimationStateData stateData = null;
	/// <summary>
	/// Multicast delegate: each caller arriving during a load is appended, and all are invoked
	/// once, then cleared.
	/// </summary>
	System.Action<SkeletonData> onLoad = null;

	private bool loading
	{
		get;
		set;
	}
	
	public void Reset () {
		skeletonData = null;
		stateData = null;
	}
	
	/// Normally, use GetSkeletonData
	/// Returns null if atlas has not been loaded and ForceSetAtlasData has not been called.
	public SkeletonData ForceGetSkeletonData (bool quiet) {
		if (atlasAsset == null) {
			Reset();
			return null;
		}
		Atlas atlas = atlasAsset.GetAtlas();
		if (atlas == null) {
			Reset();
			return null;
		}
		
		// Only load the skeletonData once.
		if (skeletonData != null) {
			return skeletonData;
		}
		
		if (_binaryFile != null)
		{
			skeletonData = _binaryFile.Convert();
		}
		else
		if (skeletonBinary != null) {
			skeletonData = skeletonBinary.Convert(false);
			skeletonBinary.LoadSecondaryAnimations(ref skeletonData);
		}
		else {
			SkeletonJson json = new SkeletonJson(atlas);
			json.Scale = scale;
			try {
				json.jsonText = skeletonJSON.text;
				skeletonData = json.ReadSkeletonData();
			} catch (System.Exception) {
				return null;
			}
		}
		
		// Set up state data.
		stateData = new AnimationStateData(skeletonData);
		stateData.DefaultMix = defaultMix;
		for (int i = 0, n = fromAnimation.Length; i < n; i++) {
			// A pair with an empty name is skipped; e.g. "walk" to "run" with 0.2 sets that
			// transition's mix to 0.2.
			if (fromAnimation[i].Length == 0 || toAnimation[i].Length == 0) continue;
			stateData.SetMix(fromAnimation[i], toAnimation[i], duration[i]);
		}
		
		return skeletonData;
	}
	
	public void GetSkeletonData (bool quiet, System.Action< SkeletonData > callback)
	{
		// Cached data is handed back immediately on the caller's thread.
		if (skeletonData != null)
		{
			callback(skeletonData);
			return;
		}
		
		if (atlasAsset == null) {
			Reset();
			return;
		}
		if (skeletonJSON == null && skeletonBinary == null && _binaryFile == null) {
			Reset();
			return;
		}
		
		Atlas atlas = atlasAsset.GetAtlas();
		if (atlas == null) {
			Reset();
			return;
		}
		
		// A second request during a load queues its callback rather than starting another thread.
		if (loading) {
			onLoad += callback;
			return;
		}
		
		loading = true;
		onLoad = callback;
		if (skeletonBinary != null || _binaryFile != null) {
			var thread = new System.Threading.Thread(ThreadedConversion);
			thread.Start();
		} else {
			// The JSON text is read here, before the thread starts, so the worker only parses.
			var json = new SkeletonJson(atlas);
			json.Scale = scale;
			json.jsonText = skeletonJSON.text;
			var thread = new System.Threading.Thread(ThreadedInitialization);
			thread.Start(json);
		}
	}
	
	public void Cleanup () {
	}

	public void LoadComplete()
	{
		if (skeletonBinary)
		{
			Resources.UnloadAsset(skeletonBinary);
		}
	}

	void ThreadedConversion()
	{
		// Same source priority as ForceGetSkeletonData; the secondary animations are added before
		// anyone is handed the data.
		skeletonData = _binaryFile != null ? _binaryFile.Convert() : skeletonBinary.Convert(true);
		if (_binaryFile == null)
		{
			skeletonBinary.LoadSecondaryAnimations(ref skeletonData);
		}
		
		stateData = new AnimationStateData(skeletonData);
		stateData.DefaultMix = defaultMix;
		for (int i = 0, n = fromAnimation.Length; i < n; i++)
		{
			if (fromAnimation[i].Length == 0 || toAnimation[i].Length == 0) continue;
			stateData.SetMix(fromAnimation[i], toAnimation[i], duration[i]);
		}
		// Callbacks run on the worker thread, not the caller's.
		if (onLoad != null)
		{
			onLoad(skeletonData);
			onLoad = null;
		}
		loading = false;
	}
	
	void ThreadedInitialization(object obj)
	{
		var json = (SkeletonJson)(obj);
		json.Scale = scale;
		try {
			skeletonData = json.ReadSkeletonData();
		} catch (Exception) {
			// Waiting callbacks receive null when parsing fails.
			if (onLoad != null)
			{
				onLoad(null);
				onLoad = null;
			}
			loading = false;
			return;
		}
		
		// Set up state data.
		stateData = new AnimationStateData(skeletonData);
		stateData.DefaultMix = defaultMix;
		for (int i = 0, n = fromAnimation.Length; i < n; i++) {
			if (fromAnimation[i].Length == 0 || toAnimation[i].Length == 0) continue;
			stateData.SetMix(fromAnimation[i], toAnimation[i], duration[i]);
		}
		
		if (onLoad != null)
		{
			onLoad(skeletonData);
			onLoad = null;
		}
		loading = false;
		
	}
	
	/// <summary>
	/// Falls back to a synchronous load, so this still returns null when the atlas is missing or
	/// JSON parsing fails.
	/// </summary>
	public AnimationStateData GetAnimationStateData () {
		if (stateData != null)
		{
			return stateData;
		}
		
		ForceGetSkeletonData(false);
		return stateData;
	}
}
