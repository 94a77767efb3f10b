using System.Collections.Generic;

/// <summary>
/// One "more games" entry: from the offline master data (MoreGameInfo) or from the server list (MoreGameListJSONAtom).
/// </summary>
public class MoreGameListData
{
    private const string ORIENTATION_PORTRAIT = "portrait";

    private readonly MoreGameInfo info;
    private readonly MoreGameListJSONAtom atom;
    private readonly bool isOnline;

    public MoreGameListData(MoreGameInfo info) {
        this.info = info;
    }

    public MoreGameListData(MoreGameListJSONAtom atom, bool isOnline) {
        this.atom = atom;
        this.isOnline = isOnline;
    }

    public bool IsOnlineData() { return isOnline; }

    public int GetIndex() { return atom != null ? atom.content_id : info.contentId; }

    public int GetAppId() { return atom != null ? atom.app_id : info.appId; }

    // Key of the downloaded textures: the position in the server list, or the content id offline
    public int GetCacheIndex() { return atom != null ? atom.index : info.contentId; }

    public string GetLinkUrlIos() { return atom != null ? atom.link_ios : info.linkIOS; }

    public string GetLinkUrlAos() { return atom != null ? atom.link_aos : info.linkAndroid; }

    // Offline: the Resources image and the movie file
    public string GetImageName() { return info != null ? info.imageName : null; }

    public string GetMovieName() { return info != null ? info.movieName : null; }

    // Online: the image and icon URLs and the material (movie or image)
    public string GetImageUrl() { return atom != null ? atom.image_url : null; }

    public string GetIconUrl() { return atom != null ? atom.icon_url : null; }

    public bool IsMaterialTypeMovie() { return atom != null && atom.material_type == MoreGameManager.MATERIAL_TYPE_MOVIE; }

    public string GetMaterialLink() { return atom != null ? atom.material_link : null; }

    public int GetMaterialId() { return atom != null ? atom.material_id : 0; }

    public string GetMaterialCategory() { return atom != null ? atom.material_category : null; }

    public bool CheckPortraitMovie() { return atom != null && atom.orientation == ORIENTATION_PORTRAIT; }
}

// The server's more-games list
[System.Serializable]
public class MoreGameListJSON
{
    public List<MoreGameListJSONAtom> content_list;
}

[System.Serializable]
public class MoreGameListJSONAtom
{
    public int content_id;
    public int app_id;
    public string link_ios;
    public string link_aos;
    public string image_url;
    public string icon_url;
    public int material_id;
    public string material_type;       // "mov" or "img"
    public string material_category;
    public string material_link;       // the movie URL
    public string orientation;         // "portrait" or "landscape"
    // Position in the list, set on receipt
    public int index;
}
