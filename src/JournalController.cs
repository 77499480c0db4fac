/*
 * Loads the journal's story photos, friends and historical photos from a settings XML asset into
 * three id-keyed dictionaries, then lets saved progress and gameplay flip their unlock flags.
 * ReadXml must run before ApplyProgress or the unlock methods, since those only touch entries
 * already loaded. Each unlock call writes through StorageController's SaveAll, and unlocking a
 * fragment also checks the all-photos achievement. The getters return live dictionary views, so
 * later loads or unlocks show through them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Core;
using UnityEngine;
using System.Xml;
using System.IO;

public class JournalController
{
    private const string XML_NAME = "journal";

    private Dictionary<string, HistoricalPhoto> _historicalPhotos = new Dictionary<string, HistoricalPhoto>();
    private Dictionary<string, JournalFriend> _friends = new Dictionary<string, JournalFriend>();
    private Dictionary<string, StoryPhoto> _storyPhotos = new Dictionary<string, StoryPhoto>();

    public IEnumerable<HistoricalPhoto> GetAllHistoricalPhotos()
    {
        return _historicalPhotos.Values;
    }

    public IEnumerable<JournalFriend> GetAllJournalFriends()
    {
        return _friends.Values;
    }

    public IEnumerable<StoryPhoto> GetAllStoryPhotos()
    {
        return _storyPhotos.Values;
    }

    public IEnumerable<StoryPhoto> GetUnlockedStoryPhotos()
    {
        return _storyPhotos.Values.Where(x => x.Unlocked);
    }

    /// <summary>
    /// Unlocks one at a time through UnlockPhotoFragment, so each fragment triggers its own
    /// achievement check and its own save.
    /// </summary>
    public void UnlockPhotoFragments(IEnumerable<PhotoFragment> photoFragments)
    {
        foreach (var photoFragment in photoFragments)
        {
            UnlockPhotoFragment(photoFragment);
        }
    }

    /// <summary>
    /// Takes the first photo, in dictionary enumeration order, that still has a locked fragment and
    /// returns a random locked fragment from it; returns null when there are no photos or every
    /// fragment is unlocked.
    /// </summary>
    public PhotoFragment GetRandomPhotoFragment()
    {
        foreach (var photo in _historicalPhotos.Values)
            if (!photo.IsAllFragmentsUnlocked())
                return photo.GetRandomPhotoFragment();
        return null;
    }

    public void UnlockPhotoFragment(PhotoFragment photoFragment)
    {
        photoFragment.Unlocked = true;

        // Runs after the flag is set so the fragment just unlocked counts. All is true on an empty
        // dictionary, so with no photos loaded the achievement is reported too.
        if (_historicalPhotos.All(x => x.Value.IsAllFragmentsUnlocked()))
            MonoSingleton<Achievements>.Instance.TryReportAchievement(SocialServices.AchievementIds.RestoreAllOldPhoto);

        MonoSingleton<StorageController>.Instance.SaveAll(false);
    }

    public void UnlockJournalFriend(string id)
    {
        JournalFriend friend;

        // An unknown id changes nothing but still triggers a save.
        if (_friends.TryGetValue(id, out friend))
            friend.Unlocked = true;

        MonoSingleton<StorageController>.Instance.SaveAll(false);
    }

    public void UnlockStoryPhoto(string id)
    {
        StoryPhoto storyPhoto;

        if (_storyPhotos.TryGetValue(id, out storyPhoto))
            storyPhoto.Unlocked = true;

        MonoSingleton<StorageController>.Instance.SaveAll(false);
    }

    /// <summary>
    /// Returns false when the asset is missing or parsing throws; on a throw, sections already read
    /// stay loaded and the section being read may be partly filled, since each one clears its
    /// dictionary before refilling it.
    /// </summary>
    public bool ReadXml()
    {
        TextAsset xmlasset = MonoSingleton<AssetBundlesLoader>.Instance.GetSettingsXMLAsset(null, XML_NAME);
        if (!xmlasset)
        {
            Debug.Log("Problem loading journal XML");
            return false;
        }
        MemoryStream mst = new MemoryStream(xmlasset.bytes);
        XmlReader xmlread = XmlReader.Create(mst);

        try
        {
            xmlread.MoveToContent();
            while (xmlread.Read())
            {
                if (xmlread.NodeType == XmlNodeType.Element)
                {
                    // Sections are matched by element name; other element names are passed over.
                    switch (xmlread.Name)
                    {
                        // Story photos
                        case "story":
                        {
                            var subread = xmlread.ReadSubtree();
                            subread.MoveToContent();
                            _storyPhotos.Clear();

                            while (subread.ReadToFollowing("photo"))
                            {
                                var storyPhoto = new StoryPhoto();

                                storyPhoto.Id = subread.GetAttribute("id");
                                // Convert.ToBoolean yields false for a missing attribute and
                                // throws on text other than true or false (any letter case), which
                                // aborts the whole read.
                                storyPhoto.Unlocked = Convert.ToBoolean(subread.GetAttribute("unlocked"));
                                storyPhoto.TextKey = subread.GetAttribute("textkey");

                                // On a duplicate id the first photo wins and later ones are
                                // dropped.
                                if (!_storyPhotos.ContainsKey(storyPhoto.Id))
                                {
                                    _storyPhotos.Add(storyPhoto.Id, storyPhoto);
                                }

                            }
                        } break;
                        // Friends
                        case "friends":
                        {
                            var subread = xmlread.ReadSubtree();
                            subread.MoveToContent();
                            _friends.Clear();

                            while (subread.ReadToFollowing("photo"))
                            {
                                var journalFriend = new JournalFriend();

                                journalFriend.Id = subread.GetAttribute("id");
                                journalFriend.Unlocked = Convert.ToBoolean(subread.GetAttribute("unlocked"));
                                journalFriend.LockedSprite = subread.GetAttribute("lockedsprite");
                                journalFriend.UnlockedSprite = subread.GetAttribute("unlockedsprite");

                                if (!_friends.ContainsKey(journalFriend.Id))
                                {
                                    _friends.Add(journalFriend.Id, journalFriend);
                                }
                            }
                        } break;
                        // Historical photos
                        case "historicalphotos":
                        {
                            var subread = xmlread.ReadSubtree();
                            subread.MoveToContent();
                            _historicalPhotos.Clear();

                            while (subread.ReadToFollowing("photo"))
                            {
                                var historicalPhoto =  new HistoricalPhoto();
                                historicalPhoto.Id = subread.GetAttribute("id");

                                // Fragments are read from a subtree of each photo element so the
                                // fragment search stops at that photo's end and does not run into
                                // the next photo.
                                var subsubread = subread.ReadSubtree();
                                while (subsubread.ReadToFollowing("fragment"))
                                {
                                    PhotoFragment photoFragment = new PhotoFragment();
                                    photoFragment.Id = subsubread.GetAttribute("id");
                                    photoFragment.SpriteName = subsubread.GetAttribute("spritename");
                                    var size = new FragmentSize();
                                    // Missing numeric attributes become 0 through Convert.ToInt32;
                                    // non-numeric text throws and ends the read with false.
                                    size.Width = Convert.ToInt32(subsubread.GetAttribute("width"));
                                    size.Height = Convert.ToInt32(subsubread.GetAttribute("height"));
                                    photoFragment.Size = size;
                                    photoFragment.PointX = Convert.ToInt32(subsubread.GetAttribute("pointx"));
                                    photoFragment.PointY = Convert.ToInt32(subsubread.GetAttribute("pointy"));
                                    photoFragment.Rotated = Convert.ToBoolean(subsubread.GetAttribute("rotated"));
                                    photoFragment.Unlocked = Convert.ToBoolean(subsubread.GetAttribute("unlocked"));

                                    // Stores the owner id so the fragment can find its sprite
                                    // folder without a reference back to the photo.
                                    photoFragment.HistoricalPhotoId = historicalPhoto.Id;
                                    historicalPhoto.fragments.Add(photoFragment);
                                }

                                // A photo with a duplicate id is dropped together with all the
                                // fragments just parsed for it.
                                if (!_historicalPhotos.ContainsKey(historicalPhoto.Id))
                                {
                                    _historicalPhotos.Add(historicalPhoto.Id, historicalPhoto);
                                }
                            }
                        } break;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.Message);
            return false;
        }
        finally
        {
            xmlread.Close();
            mst.Close();
        }
        return true;
    }

    /// <summary>
    /// Only sets flags to true, so replaying progress never relocks anything unlocked by the XML
    /// defaults; ids not loaded by ReadXml are ignored. Unlike the unlock methods this does not
    /// save or check the achievement.
    /// </summary>
    public void ApplyProgress(List<string> storyProgress, List<string> friendsProgress, Dictionary<string, List<string>> historicalProgress)
    {
        foreach (var s in storyProgress)
            if (_storyPhotos.ContainsKey(s))
                _storyPhotos[s].Unlocked = true;

        foreach (var s in friendsProgress)
            if (_friends.ContainsKey(s))
                _friends[s].Unlocked = true;

        // Keys are historical photo ids and each value lists fragment ids to unlock inside that
        // photo.
        foreach (var pair in historicalProgress)
            if (_historicalPhotos.ContainsKey(pair.Key))
                _historicalPhotos[pair.Key].ApplyProgress(pair.Value);
    }
}
