// Stand-in for UserReportingScript (Unity Cloud Diagnostics user reporting component): present in the menu, sends nothing.
using UnityEngine;

public class UserReportingScript : MonoBehaviour
{
}
