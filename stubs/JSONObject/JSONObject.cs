// Stand-in for the JSONObject asset (JSONObject): only named as a return type by src, so it carries no members.
public class JSONObject
{
}
