// Stand-in package file for the repository stand-in: a script that prefixes a fade tag.
export function fade(text, ms) { return `{\\fad(${ms},${ms})}${text}`; }
