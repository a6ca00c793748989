#!/usr/bin/env python3
"""Rewrites the 'not yet built' list of src/Game.csproj.

Builds src/ with every file in, drops each file that has an error, and builds again until the rest
compiles. Each dropped file is listed, in the project and in README.md, with the names it waits for
(from its compiler errors).
Run from the repository's top: python3 .ci/trim-build.py (it holds /tmp/trim-build.lock while it runs).
"""
import collections, fcntl, os, re, subprocess, sys

PROJ = "src/Game.csproj"
ERR = re.compile(r"^(?:/.*?/)?src/(.+?\.cs)\(\d+,\d+\): error (CS\d+): (.*?) \[")
NAME = re.compile(r"'([^']+)'")


def build(removed):
    text = open(PROJ).read()
    body = "".join('    <Compile Remove="%s" />\n' % f for f in sorted(removed))
    text = re.sub(r"(<!-- BEGIN not yet built -->\n).*?(    <!-- END)", lambda m: m.group(1) + body + m.group(2), text, flags=re.S)
    open(PROJ, "w").write(text)
    out = subprocess.run(["dotnet", "build", PROJ, "--no-restore", "-v", "q", "-clp:NoSummary", "-p:WarningLevel=0"],
                         capture_output=True, text=True).stdout
    errs, other = collections.defaultdict(list), []
    for line in out.splitlines():
        m = ERR.match(line.strip())
        if m:
            errs[m.group(1)].append((m.group(2), m.group(3)))
        elif ": error " in line:
            other.append(line.strip())
    if other:
        open(PROJ, "w").write(ORIGINAL)
        sys.exit("errors outside src/, list left as it was:\n" + "\n".join(sorted(set(other))[:40]))
    return errs


def waits_for(errors):
    names = collections.Counter()
    for code, msg in errors:
        if code in ("CS0246", "CS0103", "CS0234", "CS0117", "CS1061", "CS0426"):
            found = NAME.findall(msg)
            if found:
                names[found[0] if code in ("CS0246", "CS0103") else found[-1] + "." + found[0]] += 1
    return ", ".join(n for n, _ in names.most_common(6)) or (errors[0][0] + " " + errors[0][1])[:120]


def main():
    global ORIGINAL
    lock = open("/tmp/trim-build.lock", "w")
    fcntl.flock(lock, fcntl.LOCK_EX)
    ORIGINAL = open(PROJ).read()
    subprocess.run(["dotnet", "restore", PROJ, "-v", "q"], check=True, capture_output=True)
    removed, why = set(), {}
    while True:
        errs = build(removed)
        if not errs:
            break
        for f, e in errs.items():
            why[f] = why.get(f) or waits_for(e)
            removed.add(f)
        print("round: %d files dropped, %d out" % (len(errs), len(removed)), flush=True)
    text = open(PROJ).read()
    body = "".join('    <Compile Remove="%s" /><!-- waits for %s -->\n' % (f, why[f].replace("--", "-")) for f in sorted(removed))
    text = re.sub(r"(<!-- BEGIN not yet built -->\n).*?(    <!-- END)", lambda m: m.group(1) + body + m.group(2), text, flags=re.S)
    open(PROJ, "w").write(text)
    readme = open("README.md").read()
    rows = "".join("- `src/%s`: waits for %s\n" % (f, why[f]) for f in sorted(removed))
    readme = re.sub(r"(<!-- BEGIN not yet built -->\n).*?(<!-- END)", lambda m: m.group(1) + rows + m.group(2), readme, flags=re.S)
    open("README.md", "w").write(readme)
    total = sum(1 for r, _, fs in os.walk("src") for f in fs if f.endswith(".cs") and "/obj" not in r and "/bin" not in r)
    print("%d of %d files build" % (total - len(removed), total))


if __name__ == "__main__":
    main()
