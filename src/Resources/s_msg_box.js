/* Message box styles; the server fills in each block. */
var PANEL_COLOR = '#263238';
var SHADOW_COLOR = '#000000';
var TITLE_COLOR = '#37474f';
var ENABLED_FONT_COLOR = '#ffffff';

var ImageMessageStyle = {
$ImageMessageStyle$
};
var TextMessageStyle = {
$TextMessageStyle$
};
