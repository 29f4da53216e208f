// Stand-in package file for the repository stand-in: a script that splits a line at a marker.
export function split(text, marker) { return text.split(marker); }
