/// <summary>
/// Tracked game milestones valued 0 to 22 in order. They run from startup, updates and server
/// choice through login and role creation to guide, map, level, first-draw and payment events.
/// </summary>
public enum SDKGameEvent
{
	Game_Start,
	Game_Check_Update,
	Game_Start_Update,
	Game_End_Update,
	Game_Get_Server_List,
	Game_Select_Server,
	Game_User_Login,
	Game_User_Login_Fail,
	Game_Create_Role,
	Game_Create_Role_Fail,
	Game_Role_Login,
	Game_Role_Login_Fail,
	Game_Role_Guide_Start,
	Game_Role_Guide_End,
	Game_Role_Start_Map_Instance,
	Game_Role_Finish_Map_Instance,
	Game_First_Draw_Ten,
	Game_First_Pay,
	Game_LV_5,
	Game_LV_10,
	Game_LV_20,
	Game_Pay,
	Game_Income
}
