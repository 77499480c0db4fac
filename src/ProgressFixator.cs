/*
 * Applies one-time progress fixes listed in game settings. For each fix id not yet recorded in the
 * stored progress, it loads action stages from either a bundle asset or an XML settings file. It
 * runs each stage whose conditions all hold by force-finishing its actions, then records the id.
 * ApplyFixes reports whether any fix was newly applied.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Assets.Scripts.Core;
using Assets.Scripts.Cutscene;
using UnityEngine;

public class ProgressFixator
{
    public bool ApplyFixes()
    {
        bool result = false;
        var settings = ResourceManager.GetGameSettings();

        foreach (string fix in settings.GetProgressFixes())
        {
            if (!IsFixApplied(fix))
            {
                // readFromScObj chooses the source; both readers return null when nothing could be
                // loaded.
                var fixActions = ResourceManager.GetGameSettings().readFromScObj ? ReadFixActionsSc(fix) : ReadFixActions(fix);
                if (fixActions != null)
                    fixActions.ForEach(x => { ProcessActionStage(x); });

                // Recorded even when no stages loaded, so a fix whose data is missing is not tried
                // again.
                ApplyFixToProgress(fix);
                result = true;
            }
        }

        return result;
    }

    private void ProcessActionStage(ActionStage stage)
    {
        // Conditions are updated first so that GetState reflects current progress; if any
        // condition is false, no action of the stage runs.
        stage.Conditions.ForEach(x => x.Update());

        if (stage.Conditions.TrueForAll(x => x.GetState()))
        {
            stage.ActionQueue.ForEach(x => x.ForceFinish());
        }
    }

    private List<ActionStage> ReadFixActions(string path)
    {
        TextAsset xmlText = MonoSingleton<AssetBundlesLoader>.Instance.GetSettingsXMLAsset("ProgressFixes", path);

        if (!xmlText)
        {
            Debug.LogFormat("Problem loading XML {0}", path);
            return null;
        }

        var stream = new MemoryStream(xmlText.bytes);
        var reader = XmlReader.Create(stream);
        var stages = new List<ActionStage>();

        try
        {
            reader.MoveToContent();

            while (reader.ReadToFollowing("stage"))
            {
                string stageName = reader.GetAttribute("name");

                var st = new ActionStage();
                var newreader = reader.ReadSubtree();

                //десериализуем стадию
                if (st.ReadXML(newreader, null, stageName))
                {
                    // Only stages that deserialize successfully are kept, in file order.
                    stages.Add(st);
                }
            }
        }
        catch (System.Exception ex)
        {
            // Any exception discards all stages read so far and returns null; the reader is closed
            // either way.
            Debug.LogError(ex.Message);
            return null;
        }
        finally
        {
            reader.Close();
        }

        return stages;
    }

    private List<ActionStage> ReadFixActionsSc(string path)
    {
        var node = MonoSingleton<AssetBundlesLoader>.Instance.GetBundleAssetByName<BaseNode>("settings", path, true);

        if (node != null)
        {
            var stages = new List<ActionStage>();

            // Each node stage becomes an ActionStage, with its name and weight copied before its
            // actions are read.
            for (int i = 0; i < node.stages.Count; ++i)
            {
                var targetNode = node.stages[i];
                var st = new ActionStage();
                st.xmlName = targetNode.stageName;
                st.BaseWeight = targetNode.weight;
                if (st.ReadActions(targetNode, null, st.xmlName))
                {
                    stages.Add(st);
                }
            }
            return stages;
        }
        else
            return null;
    }

    private bool IsFixApplied(string fixId)
    {
        return MonoSingleton<StorageController>.Instance.Progress.ProgressFixes.Contains(fixId);
    }

    private void ApplyFixToProgress(string fixId)
    {
        // The Contains check keeps the list free of duplicates.
        if (!MonoSingleton<StorageController>.Instance.Progress.ProgressFixes.Contains(fixId))
            MonoSingleton<StorageController>.Instance.Progress.ProgressFixes.Add(fixId);
    }
}
