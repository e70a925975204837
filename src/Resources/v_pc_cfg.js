/* PC page settings. */
var PC_CFG = { ws: '/v/pcws' };
