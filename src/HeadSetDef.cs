/*
 * Groups one head's morpher, jaw and eye components so a single timeline can target them together.
 */
using UnityEngine;

public class HeadSetDef {
    public Morpher morpher;
    public JawManager jaw;
    public EyeController eye;
}
