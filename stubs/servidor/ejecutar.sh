#!/usr/bin/env bash
# Starts HRActualizaciones or HRActualizacionesTool on this machine against the update server stand-in, which
# serves FOLDER: builds, starts the server (iniciar.sh, as root) and Xvfb when they are not running, copies the
# program where the HR installation keeps it (Key1 of /Vblnprd.ini + ACT/UPDATE or ACT/TOOL) and runs it from
# that folder under Mono. Usage: stubs/servidor/ejecutar.sh HRActualizaciones|HRActualizacionesTool FOLDER
set -euo pipefail
programa="${1:?usage: ejecutar.sh HRActualizaciones|HRActualizacionesTool FOLDER}"
carpeta="$(cd "${2:?usage: ejecutar.sh HRActualizaciones|HRActualizacionesTool FOLDER}" && pwd)"
raiz="$(cd "$(dirname "$0")/../.." && pwd)"
case "$programa" in
  HRActualizaciones) salida="$raiz/CL.CyvaVio.Win/bin/Debug/net48"; destino=UPDATE ;;
  HRActualizacionesTool) salida="$raiz/HRActualizacionesTool/bin/Debug/net48"; destino=TOOL ;;
  *) echo "unknown program: $programa" >&2; exit 2 ;;
esac
dotnet build "$raiz/HRActualizaciones.slnx" -nologo -v q
#the server from a subshell that exits at once, so it is no child of the program (taskkill /T ends the program's tree)
pgrep -f "servidor.py" >/dev/null || { (nohup "$raiz/stubs/servidor/iniciar.sh" "$carpeta" >/tmp/servidor-actualizaciones.log 2>&1 &); sleep 3; }
if [ -z "${DISPLAY:-}" ]; then
  export DISPLAY=:99
  pgrep -x Xvfb >/dev/null || { (Xvfb :99 -screen 0 1400x900x24 >/dev/null 2>&1 &); sleep 1; } #no child of the program either
fi
key1="$(sed -n 's/^Key1=//p' /Vblnprd.ini 2>/dev/null | tr -d '\r')"
if [ -n "$key1" ]; then
  case "$key1" in *HR*) ;; *) key1="$key1/HR" ;; esac
  mkdir -p "${key1}ACT/$destino"
  cp -r "$salida/." "${key1}ACT/$destino/"
  salida="${key1}ACT/$destino"
fi
cd "$salida"
export PATH="$raiz/stubs/taskkill:$PATH" #taskkill.exe, which the Tool runs to close HRActualizaciones
MONO_IOMAP=all LANG=es_CL.UTF-8 exec mono "$programa.exe"
