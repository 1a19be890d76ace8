# Shared by test.sh and run.sh (sourced): installs what is missing, builds all projects, lays out
# the work folder as the host's working folder looks on Windows, and sets XDG_DATA_HOME to a fresh
# folder (or under HELLOWORLD_DATA, to keep a config across starts). Mono reads a backslash as part
# of a file name, so each file is copied under one name such as
# plugins\HelloWorld\Languages\English.xml; XmlDocument.Load reads such a name as a URI, with
# slashes, so that path links to the same file, and so does the config's.
set -e
ROOT="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
missing=""
for package in mono-devel libmono-system-windows-forms4.0-cil libmono-system-web4.0-cil xvfb xauth xdotool; do
    dpkg -s "$package" >/dev/null 2>&1 || missing="$missing $package"
done
if [ -n "$missing" ]; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y --no-install-recommends $missing
fi
for project in tests/HelloWorld.Tests.csproj example/ExampleHost.csproj; do
    dotnet build "$ROOT/$project" --nologo -v q -clp:ErrorsOnly >&2
done
W="$ROOT/work"
rm -rf "$W"
mkdir -p "$W"
link() {
    mkdir -p "$(dirname "$2")"
    ln -sfn "$1" "$2"
}
(cd "$ROOT" && find plugins -mindepth 1 | while read -r p; do if [ -d "$p" ]; then mkdir -p "$W/${p//\//\\}"; else cp "$p" "$W/${p//\//\\}"; link "$W/${p//\//\\}" "$W/$p"; fi; done)
export XDG_DATA_HOME="${HELLOWORLD_DATA:-$(mktemp -d)}/share"
link "$XDG_DATA_HOME\\Centrafuse\\plugins\\HelloWorld\\config.xml" "$XDG_DATA_HOME/Centrafuse/plugins/HelloWorld/config.xml"
export NAVIGATION="$ROOT/stubs/navigation.sh" WORK_FOLDER="$W"
XVFB=(xvfb-run -a -s "-screen 0 1024x768x24")
