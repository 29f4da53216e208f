// Stand-in package file for the repository stand-in: a script that gives each syllable a karaoke tag.
export function karaoke(syllables, cs) { return syllables.map(s => `{\\k${cs}}${s}`).join(""); }
