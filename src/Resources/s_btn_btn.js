/* Button styles; the server fills in each block. */
var ENABLED_BORDER_COLOR = '#1565c0';
var ENABLED_BUTTON_COLOR = '#2196f3';
var ENABLED_BUTTON_COLOR_MOVEON = '#1976d2';
var ENABLED_FONT_COLOR = '#ffffff';
var ENABLED_FONT_COLOR_MOVEON = '#e3f2fd';
var DISABLED_BORDER_COLOR = '#757575';
var DISABLED_BUTTON_COLOR = '#bdbdbd';
var DISABLED_BUTTON_COLOR_MOVEON = '#9e9e9e';
var DISABLED_FONT_COLOR = '#616161';
var DISABLED_FONT_COLOR_MOVEON = '#424242';
var PANEL_COLOR = '#263238';

var MenuButtonEnabledStyle = {
$MenuButtonEnabledStyle$
};

var MenuButtonDisabledStyle = {
$MenuButtonDisabledStyle$
};

var IconMenuButtonEnabledStyle = {
$IconMenuButtonEnabledStyle$
};

var IconMenuButtonDisabledStyle = {
$IconMenuButtonDisabledStyle$
};

var ButtonEnabledStyle = {
$ButtonEnabledStyle$
};

var ButtonDisabledStyle = {
$ButtonDisabledStyle$
};

var IconButtonEnabledStyle = {
$IconButtonEnabledStyle$
};

var IconButtonDisabledStyle = {
$IconButtonDisabledStyle$
};

var OptionSetButtonStyle = {
$OptionSetButtonStyle$
};
