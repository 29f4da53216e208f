// Stand-in package file for the repository stand-in: a library of string helpers.
export function trim(text) { return text.trim(); }
