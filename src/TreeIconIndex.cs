namespace DiagAnywhereUtility
{
    public enum TreeIconIndex
    {
        DEVLAN_NORMAL_IDX = 0,	//Device on LAN
        LAN_NORMAL_IDX = 1,	    //LAN normal
        LAN_SELECT_IDX = 2,	    //LAN select
        OTHER_NORMAL_IDX = 3,	//Other normal
        OTHER_SELECT_IDX = 4,	//Other Select
        FAVOR_NORMAL_IDX = 5,	//Favorite normal 
        GROUP_NORMAL_IDX = 6,	//Group normal
        GROUP_SELECT_IDX = 7,	//Group select
        DEVICE_NORMAL_IDX = 8,	//device normal
        DEVICE_SELECT_IDX = 9,	//device select
    }
}
