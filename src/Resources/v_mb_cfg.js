/* Phone page settings: its websocket, with the session key while security is on. */
var MB_CFG = { ws: '/v/mbws$SECURITYUP$' };
