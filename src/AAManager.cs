/*
 * An empty MonoBehaviour with no fields or methods of its own.
 */
using UnityEngine;
using FyberPlugin;

public class AAManager : MonoBehaviour
{
}
