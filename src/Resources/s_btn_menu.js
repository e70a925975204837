/* Menu settings; the server fills in whether the app settings entry shows. */
var APPSETTING = $APPSETTING$;
