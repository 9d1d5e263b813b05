/*
 * Enums of the game's scripts. eLepy* (Polish "lepy": glue) say to which screen edge IconGlue and
 * IconGlueCollider stick an object: Gora top, Dol bottom, Lewo left, Prawo right; Brak (none)
 * leaves that axis alone.
 */

public enum eLevelID { NONE, MENU, PRACTICE, CLASSIC, NINJA, MINIGAME }

public enum eLepyVertical { Brak, Gora, Dol }

public enum eLepyHorizontal { Brak, Lewo, Prawo }

public enum eLepyVertical2 { Brak, Gora, Dol }

public enum eLepyHorizontal2 { Brak, Lewo, Prawo }
