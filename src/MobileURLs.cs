/*
 * Static endpoint templates; MobileInterface can replace both at runtime, and URL_SIGN_POST keeps
 * a {0} slot.
 */
using UnityEngine;

public class MobileURLs {

    public static string URL_COGROO_POST = "http://mobileapi.signlang.example/libras/translate";
    public static string URL_SIGN_POST = "http://mobileapi.signlang.example/asl/retrieveSign/{0}";
}
