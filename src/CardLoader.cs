/*
 * Loads card assets through Addressables. Load starts asynchronous loads of result frames, grouped
 * by Result, and skill textures from four labels. Each load adds to Main's load total, and each
 * completion adds to its count so that progress can be tracked. The getters rely on those loads
 * having finished.
 */
using System;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using System.Collections.Generic;


public class CardLoader : MonoBehaviour
{

	private Dictionary<Result, List<CardFrame>> resultFrames;
	private Dictionary<string, Texture2D> skillTextures;
    readonly string[] typeString = { "Bowler", "Batter", "Wicketkeeper", "Fielder" };

	public void Load()
	{

		LoadResultFrames();
		LoadSkillTextures();

	}

	public CardFrame GetResultCardFrame(Result result)
	{
		// This throws if no frame was loaded for that result. The integer Random.Range excludes
		// its upper bound, so any index can be picked.
		List<CardFrame> frames = resultFrames[result];
		return frames[UnityEngine.Random.Range(0, frames.Count)];
	}


	private void LoadResultFrames()
	{
		Main.Instance.AddLoadTotal(1);
        resultFrames = new Dictionary<Result, List<CardFrame>>();
        AsyncOperationHandle<IList<CardFrame>> handle = Addressables.LoadAssetsAsync<CardFrame>("Result_Cards_Frames", HandleResultFrameLoad);

        handle.Completed += o =>
        {
            // Update progress as assets are loaded
            Main.Instance.AddLoadCount(1);
        };
    }


	/// <summary>
	/// Runs once per loaded asset and appends the frame to its Result's list, creating the list on
	/// first sight.
	/// </summary>
	private void HandleResultFrameLoad(CardFrame frame) {

		List<CardFrame> frames;

		if (!resultFrames.ContainsKey(frame.Result)) {
			frames = new List<CardFrame>();
			resultFrames[frame.Result] = frames;
		} else {
			frames = resultFrames[frame.Result];
		}

		frames.Add(frame);

	}


	private void LoadSkillTextures() {

		skillTextures = new Dictionary<string, Texture2D>();
		// The total of 4 matches the four label loads below.
		Main.Instance.AddLoadTotal(4);

		AsyncOperationHandle<IList<Texture2D>> handle = Addressables.LoadAssetsAsync<Texture2D>("Skill_Cards_Batter", HandleLoadBatter);
        handle.Completed += op => { Main.Instance.AddLoadCount(1); };

       handle = Addressables.LoadAssetsAsync<Texture2D>("Skill_Cards_Bowler", HandleLoadBowler);
        handle.Completed += op => { Main.Instance.AddLoadCount(1); };

       handle = Addressables.LoadAssetsAsync<Texture2D>("Skill_Cards_Fielder", HandleLoadFielder);
        handle.Completed += op => { Main.Instance.AddLoadCount(1); };

       handle = Addressables.LoadAssetsAsync<Texture2D>("Skill_Cards_Wicketkeeper", HandleLoadWicketkeeper);
        handle.Completed += op => { Main.Instance.AddLoadCount(1); };

	}



	private void HandleLoadBatter(Texture2D texture) {
		if (ValidName(texture.name)) {
			// [..^2] strips the two-character suffix, so "03_01_s" becomes "Batter/03_01". Add
			// throws if two suffixes map to the same key.
			skillTextures.Add("Batter/" + texture.name[..^2], texture);
		}
	}

    private bool ValidName(String name)
    {
        // Only names ending in _s, _h or _v are kept; other textures are skipped.
        return name.EndsWith("_s") || name.EndsWith("_h") || name.EndsWith("_v");
    }

    private void HandleLoadBowler(Texture2D texture) {
        if (ValidName(texture.name))
        {
            skillTextures.Add("Bowler/" + texture.name[..^2], texture);
		}
	}
 
	private void HandleLoadFielder(Texture2D texture) {
        if (ValidName(texture.name))
        {
			skillTextures.Add("Fielder/" + texture.name[..^2], texture);
		}
	}

	private void HandleLoadWicketkeeper(Texture2D texture) {
        if (ValidName(texture.name))
        {
            skillTextures.Add("Wicketkeeper/" + texture.name[..^2], texture);
		}
	}


	public Texture2D GetSkillTexture(int skillNumber, int skillValue, int skillVariant) {
		string key = GetTextureString(skillNumber, skillValue, skillVariant);
		// Returns null when no texture matches the key.
		return skillTextures.GetValueOrDefault(key);
	}

	private string GetTextureString(int skillNumber, int skillValue, int skillVariant) {
		// skillNumber indexes typeString: 0 is Bowler, 1 Batter, 2 Wicketkeeper, 3 Fielder. For
		// example (1, 3, 1) gives "Batter/03_01".
		return string.Format("{0}/{1:00}_{2:00}", typeString[skillNumber], skillValue, skillVariant);
	}


}
